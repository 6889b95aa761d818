// Stand-in for the Lean Touch package (Lean.Touch), fed by the host's typed touches: a tap, a
// one-finger drag, or a two-finger pinch, each lasting one frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean.Touch
{
	public class LeanFinger
	{
		public Vector2 LastScreenPosition, ScreenPosition;
		public bool Tap;
		/// <summary>No UI raycasts here: typed touches land on the picture.</summary>
		public bool IsOverGui { get { return false; } }
		public Vector3 GetWorldPosition(float distance, Camera camera = null)
		{
			return camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
		}
	}

	public static class LeanTouch
	{
		static readonly List<LeanFinger> fingers = new List<LeanFinger>();
		internal static float pinchRatio = 1f;
		public static event Action<LeanFinger> OnFingerTap;

		public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui = false)
		{
			return fingers.ToList();
		}

		public static void HostTap(Vector2 at) { fingers.Add(new LeanFinger { LastScreenPosition = at, ScreenPosition = at, Tap = true }); }
		public static void HostDrag(Vector2 from, Vector2 to) { fingers.Add(new LeanFinger { LastScreenPosition = from, ScreenPosition = to }); }
		public static void HostPinch(float ratio)
		{
			pinchRatio = ratio;
			var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
			fingers.Add(new LeanFinger { LastScreenPosition = centre, ScreenPosition = centre });
			fingers.Add(new LeanFinger { LastScreenPosition = centre, ScreenPosition = centre });
		}

		internal static void DispatchTaps()
		{
			foreach (var finger in fingers.Where(f => f.Tap).ToList())
				if (OnFingerTap != null) Engine.Run(() => OnFingerTap(finger));
		}

		internal static void ClearFrame() { fingers.Clear(); pinchRatio = 1f; }
	}

	public static class LeanGesture
	{
		public static Vector3 GetWorldDelta(float distance, Camera camera = null)
		{
			var fingers = LeanTouch.GetFingers(true);
			if (fingers.Count == 0) return Vector3.zero;
			var delta = Vector3.zero;
			foreach (var f in fingers)
				delta = delta + (f.GetWorldPosition(distance, camera) - camera.ScreenToWorldPoint(new Vector3(f.LastScreenPosition.x, f.LastScreenPosition.y, distance)));
			return delta * (1f / fingers.Count);
		}

		public static float GetPinchRatio() { return LeanTouch.pinchRatio; }
	}
}
