/*
 * Strips one emoticon from a coach line and turns it into an animator emotion and an optional FMOD
 * one-shot sound. Awake builds a single alternation regex from the configured emoticons. Express
 * then matches the first emoticon in the line, replaces it and its surrounding whitespace with one
 * space (trimmed at the ends of the line), sets the Emotion integer from the first matching entry,
 * and returns the cleaned text wrapped in a CoachMessage.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;


namespace DalviBex.Joggernauts {

    public class CoachMessage {
        private string _value;

        public CoachMessage(string value) {
            _value = value;
        }

        public override string ToString() {
            return _value;
        }

    }

    [Serializable]
    public class CoachEmotions {
        public string emoticon;
        public CoachEmotion emotion;
        [FMODUnity.EventRef]
        public string emotionEvent;
    }

    public class CoachEmotionUnit : MonoBehaviour {
        public Animator emotionAnimator;

        public CoachEmotions[] emotions;

        protected Regex _regex;

        void Awake() {
            // Needs at least one configured emotion, because index 0 is read directly. For
            // emoticons ":)" and ":(" the pattern is (\s*(:\)|:\()\s*). Group 1 includes the
            // surrounding whitespace and group 2 is the bare emoticon.
            string regexPattern = @"(\s*(" + Regex.Escape(emotions[0].emoticon);
            for (int i = 1; i < emotions.Length; ++i) {
                regexPattern += @"|" + Regex.Escape(emotions[i].emoticon);
            }
            regexPattern += @")\s*)";
            _regex = new Regex(regexPattern, RegexOptions.Singleline);
        }

        public CoachMessage Express(string msg, float sfxProb = 1f) {
            Match match = _regex.Match(msg);
            if (match.Success) {
                string emote = match.Groups[2].ToString();
                // Replace turns every occurrence of the exact matched text, whitespace included, into
                // one space, so the words around it stay apart. Other, different emoticons stay in the message.
                msg = msg.Replace(match.Groups[1].ToString(), " ").Trim();

                for (int i = 0; i < emotions.Length; ++i) {
                    if (emote == emotions[i].emoticon) {
                        emotionAnimator.SetInteger("Emotion", (int)emotions[i].emotion);
                        // Random.value lies in 0 to 1, so an sfxProb of 0.3 plays the sound about
                        // 30% of the time and 0 never plays it.
                        if (sfxProb > UnityEngine.Random.value && !string.IsNullOrEmpty(emotions[i].emotionEvent)) {
                            FMODUnity.RuntimeManager.PlayOneShot(emotions[i].emotionEvent, transform.position);
                        }
                        break;
                    }
                }
            }

            return new CoachMessage(msg);
        }

        public void SetTalking(bool state) {
            emotionAnimator.SetBool("Talking", state);
        }
    }

}
