/*
 * Declares a touch callback delegate that receives an MDTouchPad.TOUCH_EVENT plus screen, GUI and
 * world positions.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public delegate void MDTouchPadDelegate(MDTouchPad.TOUCH_EVENT touchEvent, Vector2 screenPosition, Vector3 guiPosition, Vector3 worldPosition);

public class MDTouchPad : MonoBehaviour
{
	public enum TOUCH_EVENT
	{
	}
}
