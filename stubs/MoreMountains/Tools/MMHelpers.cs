// Stand-in for MoreMountains.Tools helpers (not the real library): MMFade, MMMaths, MMAnimator, MMDebug and extension methods.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.Tools
{
	public static class MMFade
	{
		/// Fades an image's colour to the given colour over duration (unscaled time).
		public static IEnumerator FadeImage(Image target, float duration, Color color)
		{
			if (target == null)
			{
				yield break;
			}
			Color start = target.color;
			for (float t = 0f; t < 1f && duration > 0f; t += Time.unscaledDeltaTime / duration)
			{
				if (target == null)
				{
					yield break;
				}
				target.color = Color.Lerp(start, color, t);
				yield return null;
			}
			if (target != null)
			{
				target.color = color;
			}
		}

		/// Fades a canvas group's alpha to targetAlpha over duration (unscaled time by default).
		public static IEnumerator FadeCanvasGroup(CanvasGroup target, float duration, float targetAlpha, bool unscaled = true)
		{
			if (target == null)
			{
				yield break;
			}
			float start = target.alpha;
			for (float t = 0f; t < 1f && duration > 0f; t += (unscaled ? Time.unscaledDeltaTime : Time.deltaTime) / duration)
			{
				if (target == null)
				{
					yield break;
				}
				target.alpha = Mathf.Lerp(start, targetAlpha, t);
				yield return null;
			}
			if (target != null)
			{
				target.alpha = targetAlpha;
			}
		}
	}

	public static class MMMaths
	{
		/// Moves value towards target by at most shift.
		public static float Approach(float value, float target, float shift)
		{
			return value < target ? Mathf.Min(value + shift, target) : Mathf.Max(value - shift, target);
		}
	}

	/// Animator parameters are kept by name in a List<string>; a parameter is updated only if registered.
	public static class MMAnimator
	{
		/// The stand-in Animator has no controller to ask, so every parameter counts as existing.
		public static void AddAnimatorParamaterIfExists(Animator animator, string parameterName, AnimatorControllerParameterType type, List<string> parameterList)
		{
			if (animator != null && parameterList != null && !parameterList.Contains(parameterName))
			{
				parameterList.Add(parameterName);
			}
		}

		public static void UpdateAnimatorBool(Animator animator, string parameterName, bool value, List<string> parameterList)
		{
			if (animator != null && parameterList != null && parameterList.Contains(parameterName))
			{
				animator.SetBool(parameterName, value);
			}
		}

		public static void UpdateAnimatorFloat(Animator animator, string parameterName, float value, List<string> parameterList)
		{
			if (animator != null && parameterList != null && parameterList.Contains(parameterName))
			{
				animator.SetFloat(parameterName, value);
			}
		}
	}

	public static class MMDebug
	{
		public static RaycastHit2D RayCast(Vector2 rayOriginPoint, Vector2 rayDirection, float rayDistance, LayerMask mask, Color color, bool drawGizmo = false)
		{
			return Physics2D.Raycast(rayOriginPoint, rayDirection, rayDistance, mask);
		}

		public static void DebugLogTime(string message)
		{
			Debug.Log("[" + Time.time + "] " + message);
		}
	}

	public static class GameObjectExtensions
	{
		public static T GetComponentNoAlloc<T>(this GameObject gameObject) where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public static class LayermaskExtensions
	{
		public static bool Contains(this LayerMask mask, int layer)
		{
			return (mask.value & (1 << layer)) != 0;
		}
	}
}
