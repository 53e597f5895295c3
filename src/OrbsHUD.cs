/*
 * Shows a count that moves one unit per countingDelay seconds toward a target, so changes read as
 * a tally. SetStartingCount snaps the shown value first; later UpdateCount calls only move the
 * target.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;
namespace DalviBex.Joggernauts
{
	public class OrbsHUD : MonoBehaviour
	{
		public TextMeshProUGUI countText;

		protected int _localCount;
		protected int _targetCount;
		protected float _elapsed;
		public float countingDelay=0.1f;

		public void SetActive(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		public virtual void SetStartingCount(int count)
		{
			_localCount = count;
			UpdateCount(_localCount);
			DrawCount();
		}

		public virtual void UpdateCount(int targetCount)
		{
			_targetCount = targetCount;
			// Filling the timer lets the first step happen on the next frame rather than after a
			// full delay.
			_elapsed = countingDelay;
		}

		public virtual void Update()
		{
			_elapsed += Time.deltaTime;
			if ((_localCount != _targetCount) && (_elapsed > countingDelay))
			{
				_elapsed = 0f;
				_localCount += _localCount < _targetCount ? 1 : -1;
				DrawCount();
			}
		}

		public virtual void DrawCount()
		{
			if (_localCount>=JoggernautsGameManager.JogInstance.orbsWalletMax)
                countText.text = _localCount.ToString() + " (max)";
			else
				countText.text = _localCount.ToString();
		}
	}
}
