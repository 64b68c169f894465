/*
 * Tracks the mouse over a set of BoxCollider2D areas, treating each as an axis-aligned rectangle
 * at its world position plus offset, and raises enter, exit, over and click callbacks from input
 * events. An optional activeRegion limits where hovering counts: outside it the pointer is treated
 * as having left. mouseIsOver is the shared state that keeps enter and exit from firing twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CursorCollider : InputHandler
{
	public List<BoxCollider2D> Colliders = new List<BoxCollider2D>();
	public BoxCollider2D[] BoxColliders;
	bool mouseIsOver;
	public BoxCollider2D activeRegion;

	public Action<GameObject> OnMouseEnter;
	public Action<GameObject> OnMouseExit;
	public Action<GameObject> OnMouseClick;
	public Action<GameObject> OnMouseOver;
	public bool triggerOnRelease = false;
	public bool triggerOnHold = false;
	public Color openColor;
	public Color closeColor;
	public Color onColor;
	public Color offColor;

	/// <summary>
	/// Mean of each collider's world position plus offset.
	/// </summary>
	public Vector3 center
	{
		get {
			Vector3 c = Vector3.zero;
			foreach (var collider in Colliders) {
				c += new Vector3(collider.offset.x, collider.offset.y, 0.0f) + collider.transform.position;
			}
			return c / Colliders.Count;
		}
		private set {}
	}

	public bool HasMouseOver()
	{
		return mouseIsOver;
	}

	public void SetActive(bool active)
	{
		mouseIsOver = false;
		foreach (var collider in Colliders) {
			collider.enabled = active;
		}
	}

	/// <summary>
	/// Recomputes hover from the current mouse position without waiting for a move event; it fires
	/// OnMouseEnter on a hit but never OnMouseExit.
	/// </summary>
	public void Refresh()
	{
		mouseIsOver = false;
		foreach (var collider in Colliders) {
			if (Camera.main == null) {
				return;
			}
			Vector3 mousePosition = InputManager.Instance.mousePosition;

			if (RectFromCollider(collider).Contains(new Vector2(mousePosition.x, mousePosition.y))) {
				if (activeRegion != null) {
					if (!RectFromCollider(activeRegion).Contains(new Vector2(mousePosition.x, mousePosition.y))) {
						mouseIsOver = false;
						return;
					}
				}

		        mouseIsOver = true;
				if (OnMouseEnter != null) {
					OnMouseEnter(gameObject);
				}
				return;
			}
		}
	}

	protected override int InputFlags() { return 8256; }

	public override void HandleInput(InputEvent inputEvent)
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if (InputManager.Blocked) {
			return;
		}

		// Leaving the active region counts as an exit and stops all further handling of this
		// event, clicks included.
		if (activeRegion != null) {
			if (!RectFromCollider(activeRegion).Contains(inputEvent.mousePosition)) {
				if (mouseIsOver) {
					mouseIsOver = false;
					if (OnMouseExit != null) {
						OnMouseExit(gameObject);
					}
				}
				return;
			}
		}

		if (inputEvent.HasFlag(InputFlag.MOVE)) {
			var overCollider = false;
			foreach (var collider in Colliders) {
				if (RectFromCollider(collider).Contains(inputEvent.mousePosition)) {
					// OnMouseOver fires only when no OnMouseEnter handler is set.
					if (!mouseIsOver) {
						mouseIsOver = true;
						if (OnMouseEnter != null) {
							OnMouseEnter(gameObject);
						} else if (OnMouseOver != null) {
							OnMouseOver(gameObject);
						}
					}
					overCollider = true;
					// Returning here skips the TAP check below, so an event carrying both MOVE and
					// TAP over a collider raises no click.
					return;
				}

			}

			if (!overCollider) {
				if (mouseIsOver) {
					mouseIsOver = false;
					if (OnMouseExit != null) {
						OnMouseExit(gameObject);
					}
				}
			}
		}

		if (inputEvent.HasFlag(InputFlag.TAP) && mouseIsOver) {
			if (OnMouseClick != null && gameObject != null) {
				OnMouseClick(gameObject);
			}
		}
	}

	/// <summary>
	/// Centres the collider's size on its offset world position with no scale or rotation applied,
	/// e.g. size (4, 2) at (10, 10) gives x 8..12 and y 9..11.
	/// </summary>
	Rect RectFromCollider(BoxCollider2D collider)
	{
		if (collider == null) {
			return new Rect(0, 0, 0, 0);
		}

		Vector2 colliderPos = collider.offset + new Vector2(collider.transform.position.x, collider.transform.position.y);
		Rect colliderRect = new Rect(colliderPos.x - collider.size.x / 2.0f, colliderPos.y - collider.size.y / 2.0f, collider.size.x, collider.size.y);
		return colliderRect;
	}

	public bool Contains(Vector3 targetPoint)
	{
		foreach (var collider in Colliders) {
			var colliderRect = RectFromCollider(collider);
			if (colliderRect.Contains(new Vector2(targetPoint.x, targetPoint.y))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any collider of this one overlaps any collider of the other.
	/// </summary>
	public bool Contains(CursorCollider collider)
	{
		foreach (var collider1 in Colliders) {
			foreach (var collider2 in collider.Colliders) {
				var rect1 = RectFromCollider(collider1);
				if (rect1.Overlaps(RectFromCollider(collider2))) {
					return true;
				}
			}
		}
		return false;
	}

	public bool Contains(BoxCollider2D collider)
	{
		foreach (var collider1 in Colliders) {
			var rect1 = RectFromCollider(collider1);
			if (rect1.Overlaps(RectFromCollider(collider))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends the serialized BoxColliders to any colliders already added at runtime.
	/// </summary>
	void Start()
	{
		if (BoxColliders != null) {
			foreach (var bc in BoxColliders) {
				Colliders.Add(bc);
			}
		}
	}
}
