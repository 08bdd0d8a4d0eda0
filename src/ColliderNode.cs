/*
 * Keeps a shared registry of selectable nodes, each wrapping a collider with up to four neighbours
 * for arrow-key moves. SetCurrentNodeColliderTo moves a current node that the caller holds. It
 * first restores the old node's scale if it had grown and calls its deselect callback. It then
 * calls the new node's select callback. HoverOver finds the node whose collider is under the mouse
 * and selects it through the same path, keeping a hovered node of its own. Every constructor adds
 * to the shared list, and only ClearColliderNodesList empties it.
 */
using UnityEngine;
using System.Collections.Generic;

// A button's collider in the graph that the phone's arrow keys walk through.
public class ColliderNode
{
	public delegate void SelectionDelegate( Collider collider );

	static List<ColliderNode> colliderNodes = new List<ColliderNode>();
	static ColliderNode hoveredNode = null;

	public Collider collider;
	public ColliderNode left, right, up, down;

	SelectionDelegate onSelect;
	SelectionDelegate onDeselect;
	/// <summary>
	/// grown stops a second grow, so scaleBeforeGrowing keeps the scale from before the first one,
	/// and deselection restores exactly that.
	/// </summary>
	bool grown = false;
	Vector3 scaleBeforeGrowing;

	public ColliderNode( Collider collider )
	{
		this.collider = collider;
		colliderNodes.Add( this );
	}

	public static void ClearColliderNodesList()
	{
		colliderNodes.Clear();
		hoveredNode = null;
	}

	public void SetNeighbours( ColliderNode left, ColliderNode right, ColliderNode up, ColliderNode down )
	{
		this.left = left;
		this.right = right;
		this.up = up;
		this.down = down;
	}

	public void SetDelegateWhenSelectionOccurs( SelectionDelegate onSelect )
	{
		this.onSelect = onSelect;
	}

	public void SetDelegateWhenDeselectionOccurs( SelectionDelegate onDeselect )
	{
		this.onDeselect = onDeselect;
	}

	// Grows the button a little while it is selected; deselection puts its scale back.
	public void GrowScaleByLittle( Collider collider )
	{
		if( !grown )
		{
			grown = true;
			scaleBeforeGrowing = collider.transform.localScale;
			collider.transform.localScale = scaleBeforeGrowing * 1.1f;
		}
	}

	/// <summary>
	/// currentNode is passed by ref so the caller's own field is updated. Passing a null newNode
	/// just deselects.
	/// </summary>
	public static void SetCurrentNodeColliderTo( ref ColliderNode currentNode, ColliderNode newNode )
	{
		if( currentNode != null )
		{
			if( currentNode.grown )
			{
				currentNode.grown = false;
				currentNode.collider.transform.localScale = currentNode.scaleBeforeGrowing;
			}
			if( currentNode.onDeselect != null )
			{
				currentNode.onDeselect( currentNode.collider );
			}
		}
		
		// The new node is assigned before its onSelect runs.
		currentNode = newNode;
		
		if( newNode != null && newNode.onSelect != null )
		{
			newNode.onSelect( newNode.collider );
		}
	}

	// The mouse selects the node under it the same way.
	public static void HoverOver( Collider collider )
	{
		// A null collider, or one that belongs to no node, finds nothing. node is then null, so
		// moving off every button deselects the hovered one.
		ColliderNode node = colliderNodes.Find( n => n.collider != null && n.collider == collider );
		
		// Changing only on a real change keeps the callbacks from firing every frame the mouse
		// rests on a button.
		if( node != hoveredNode )
		{
			SetCurrentNodeColliderTo( ref hoveredNode, node );
		}
	}
}
