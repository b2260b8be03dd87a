using DG.Core;
using DG.Model;
using Holoville.HOTween;
using PridaTor.Utils;
using UnityEngine;

namespace DG.Input
{
	/// <summary>
	/// Gestures on the map with the pointer: taps and drags on the map blocks, camera pan and zoom,
	/// and the camera moves asked by the game (fly to, follow, shake).
	/// </summary>
	public class MapGestures : MonoBehaviour
	{
		/// <summary>
		/// Whether taps and drags on the map raise the map events.
		/// </summary>
		public bool HandleEvents = true;

		/// <summary>
		/// Whether the camera may leave the map bounds.
		/// </summary>
		public bool ignoreconstraints;

		/// <summary>
		/// Whether a drag on the map pans the camera.
		/// </summary>
		public bool MoveCamera = true;

		/// <summary>
		/// Zoom to which the camera comes back.
		/// </summary>
		public float idealScale = 1f;

		/// <summary>
		/// Largest pointer move, in pixels, for a touch to be a tap.
		/// </summary>
		public float tapDistance = 20f;

		public float minScale = 0.5f;
		public float maxScale = 2.5f;

		public event MapEventHandler Clicked;
		public event MapEventHandler TouchBegan;
		public event MapEventHandler TouchMoved;
		public event MapEventHandler TouchEnded;

		private float scale = 1f;
		private float cameraSize;
		private bool locked;
		private bool touching;
		private Vector3 touchStartPosition;
		private Vector3 lastTouchPosition;
		private GameObject followedObject;

		/// <summary>
		/// Gets or sets the zoom of the game camera.
		/// </summary>
		public float Scale
		{
			get { return scale; }
			set
			{
				if (cameraSize == 0)
				{
					cameraSize = Camera.main.orthographicSize;
				}
				scale = ignoreconstraints ? value : Mathf.Clamp(value, minScale, maxScale);
				Camera.main.orthographicSize = cameraSize / scale;
			}
		}

		private void Update()
		{
			if (UnityEngine.Input.GetMouseButtonDown(0))
			{
				touching = true;
				touchStartPosition = UnityEngine.Input.mousePosition;
				lastTouchPosition = touchStartPosition;
				RaiseMapEvent(TouchBegan, touchStartPosition);
			}
			else if (touching && UnityEngine.Input.GetMouseButton(0))
			{
				Vector3 position = UnityEngine.Input.mousePosition;
				if (position != lastTouchPosition)
				{
					if (MoveCamera && !locked)
					{
						Vector3 delta = Camera.main.ScreenToWorldPoint(lastTouchPosition) - Camera.main.ScreenToWorldPoint(position);
						delta.z = 0;
						Camera.main.transform.position += delta;
					}
					lastTouchPosition = position;
					RaiseMapEvent(TouchMoved, position);
				}
			}

			if (touching && UnityEngine.Input.GetMouseButtonUp(0))
			{
				touching = false;
				Vector3 position = UnityEngine.Input.mousePosition;
				RaiseMapEvent(TouchEnded, position);

				if (Vector2.Distance(position, touchStartPosition) <= tapDistance)
				{
					RaiseMapEvent(Clicked, position);
				}
			}
		}

		private void LateUpdate()
		{
			if (followedObject != null)
			{
				Vector3 position = followedObject.transform.position;
				position.z = Camera.main.transform.position.z;
				Camera.main.transform.position = position;
			}
		}

		private void RaiseMapEvent(MapEventHandler handler, Vector3 screenPosition)
		{
			if (handler == null || !HandleEvents)
			{
				return;
			}

			MapModel mapModel = DataManager.Instance.Get<MapModel>();
			int blockX = -1;
			int blockY = -1;
			if (mapModel.Map != null)
			{
				mapModel.Map.GetNodeAtPosition(Camera.main.ScreenToWorldPoint(screenPosition), out blockX, out blockY);
			}

			handler(this, new MapEventArgs(new TwoDPoint(blockX, blockY), screenPosition));
		}

		/// <summary>
		/// Moves the camera to a map position.
		/// </summary>
		public void FlyTo(Vector3 position, float duration)
		{
			Transform cameraTransform = Camera.main.transform;
			position.z = cameraTransform.position.z;

			HOTween.Kill(cameraTransform);
			if (duration <= 0)
			{
				cameraTransform.position = position;
			}
			else
			{
				TweenParms parms = new TweenParms();
				parms.Prop("position", position);
				parms.Ease(EaseType.EaseInOutSine);
				HOTween.To(cameraTransform, duration, parms);
			}
		}

		/// <summary>
		/// Zooms the camera.
		/// </summary>
		public void SetZoom(float zoom, float duration)
		{
			HOTween.Kill(this);
			if (duration <= 0)
			{
				Scale = zoom;
			}
			else
			{
				TweenParms parms = new TweenParms();
				parms.Prop("Scale", zoom);
				HOTween.To(this, duration, parms);
			}
		}

		/// <summary>
		/// Keeps the camera where it is: gestures no longer pan it.
		/// </summary>
		public void Lock()
		{
			locked = true;
		}

		public void Unlock()
		{
			locked = false;
		}

		/// <summary>
		/// Keeps the camera on a moving object.
		/// </summary>
		public void FollowGameObject(GameObject target)
		{
			followedObject = target;
		}

		public void StopFollow()
		{
			followedObject = null;
		}

		public void Shake()
		{
			Shake(20f, 0.4f);
		}

		/// <summary>
		/// Shakes the camera.
		/// </summary>
		/// <param name="amplitude">Amplitude of the shake, in world units.</param>
		/// <param name="duration">Duration of the shake.</param>
		public void Shake(float amplitude, float duration)
		{
			Transform cameraTransform = Camera.main.transform;
			TweenParms parms = new TweenParms();
			parms.Prop("position", cameraTransform.position + new Vector3(amplitude, amplitude, 0));
			HOTween.Shake(cameraTransform, duration, parms, amplitude, 0.1f);
		}
	}
}
