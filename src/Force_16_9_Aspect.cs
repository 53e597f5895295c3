using UnityEngine;
using System;
using System.Collections;

namespace DalviBex.Joggernauts
{
	public class Force_16_9_Aspect : MonoBehaviour
	{
		void Awake ()
		{
			Apply();
		}

		public void Apply()
		{
			// set the desired aspect ratio (hard-coded for 16:9)
			float targetaspect = 16.0f / 9.0f;
			
			// determine the game window's current aspect ratio
			float windowaspect = (float)Screen.width / (float)Screen.height;
			
			// current viewport height should be scaled by this amount
			float scaleheight = windowaspect / targetaspect;
			
			// obtain camera component so we can modify its viewport
			Camera camera = GetComponent<Camera>();

			Rect viewport = camera.rect;

			// if scaled height is less than current height, add letterbox
			if (scaleheight < 1.0f)
			{
				viewport.width = 1.0f;
				viewport.height = scaleheight;
				viewport.x = 0;
				viewport.y = (1.0f - scaleheight) / 2.0f;
				
				camera.rect = viewport;
			}
			else // add pillarbox
			{
				float scalewidth = 1.0f / scaleheight;

				viewport.width = scalewidth;
				viewport.height = 1.0f;
				viewport.x = (1.0f - scalewidth) / 2.0f;
				viewport.y = 0;
				
				camera.rect = viewport;
			}
		}

		public void ReForceAllAspects(Force_16_9_Aspect[] aspects)
		{
			StartCoroutine(CoReForceAllAspects(aspects));
		}
		
		protected IEnumerator CoReForceAllAspects(Force_16_9_Aspect[] aspects)
		{
			Int32 targetFrame = Time.frameCount + 2;

			yield return new WaitUntil(() => Time.frameCount >= targetFrame);

			foreach(Force_16_9_Aspect aspect in aspects) {
				aspect.Apply();
			}
		}
	}
}
