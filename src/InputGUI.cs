/*
 * Samples one frame of input into two shared fields: inputActivity says something was pressed, and
 * hitCollider says which button it acts on. A left click raycasts through the camera. Without a
 * click, Escape maps to the escape node's collider. The overload that takes a current node adds
 * arrow keys, which move the selection to a neighbour with a switch sound, and Return, which
 * presses the selected node.
 */
using UnityEngine;

// Taps through the camera, the phone's back key, and its arrow keys over the collider nodes.
public class InputGUI
{
	public static bool inputActivity = false;
	public static Collider hitCollider = null;

	public static void CheckForInputActivity( Camera cam )
	{
		CheckForInputActivity( cam, null );
	}

	public static void CheckForInputActivity( Camera cam, ColliderNode escapeColliderNode )
	{
		// Both fields are reset on every call, so they describe only the current frame.
		inputActivity = false;
		hitCollider = null;
		
		if( Input.GetMouseButtonDown( 0 ) )
		{
			inputActivity = true;
			
			RaycastHit hit;
			// A click that hits nothing still counts as activity, with hitCollider left null.
			if( Physics.Raycast( cam.ScreenPointToRay( Input.mousePosition ), out hit ) )
			{
				hitCollider = hit.collider;
			}
		}
		else if( escapeColliderNode != null && Input.GetKeyDown( KeyCode.Escape ) )
		{
			inputActivity = true;
			hitCollider = escapeColliderNode.collider;
		}
	}

	public static void CheckForInputActivity( Camera cam, ref ColliderNode currentColliderNode, ColliderNode escapeColliderNode, AudioSource audioSource, AudioClip soundSwitch )
	{
		CheckForInputActivity( cam, escapeColliderNode );
		
		// A click or back press this frame takes precedence over the keys; without a current node
		// the keys do nothing.
		if( inputActivity || currentColliderNode == null )
		{
			return;
		}
		
		ColliderNode next = null;
		
		if( Input.GetKeyDown( KeyCode.LeftArrow ) )
		{
			next = currentColliderNode.left;
		}
		else if( Input.GetKeyDown( KeyCode.RightArrow ) )
		{
			next = currentColliderNode.right;
		}
		else if( Input.GetKeyDown( KeyCode.UpArrow ) )
		{
			next = currentColliderNode.up;
		}
		else if( Input.GetKeyDown( KeyCode.DownArrow ) )
		{
			next = currentColliderNode.down;
		}
		else if( Input.GetKeyDown( KeyCode.Return ) )
		{
			inputActivity = true;
			hitCollider = currentColliderNode.collider;
		}
		
		// An arrow towards a missing neighbour leaves the selection unchanged and plays no sound.
		if( next != null )
		{
			Utils.PlaySoundClip( audioSource, soundSwitch );
			ColliderNode.SetCurrentNodeColliderTo( ref currentColliderNode, next );
		}
	}

	public static void HandleMouseHoveringEvents( Camera cam, MonoBehaviour coroutineRunner )
	{
		RaycastHit hit;
		
		if( Physics.Raycast( cam.ScreenPointToRay( Input.mousePosition ), out hit ) )
		{
			ColliderNode.HoverOver( hit.collider );
		}
		else
		{
			// Hovering over nothing passes null, which deselects the hovered node.
			ColliderNode.HoverOver( null );
		}
	}
}
