/*
 * Singleton that keeps the list of live targets, ticks them each frame while the minigame is
 * active, and raises events for hits, kills, firing and clearing. Init builds a ZapWidget only to
 * fill movementGrid, then destroys it. Targets are snapped to the nearest grid cell when they
 * register, and TargetMove moves them between linked cells. When the list empties, Update fires
 * onClear, goes inactive and removes the live ZapWidget; Clear resets everything on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TargetManager : Manager
{
	static TargetManager instance;
	
	public ZapWidget zapWidget;
	
	// holds all the current targets
	public List<Target> targets;
	
	// is the mini game live
	public bool active = false;
	
	// events
	public Action onClear;
	public Action onHit;
	public Action onKill;
	public Action onFire;
	public Action onTargetHit;
	
	// precalculated data
	public Dictionary<Target, MovementCell> targetCell = new Dictionary<Target, MovementCell>();
	List<MovementCell> movementGrid = new List<MovementCell>();
	
	protected override void Init()
	{
		targets = new List<Target>();
		GameObject zapPrefab = Resources.Load("Menus/ZapGrid") as GameObject;
		
		// With push false, Setup keeps the widget inactive and only fills movementGrid with one
		// linked cell per ZapCell; the widget is then destroyed and the grid kept.
		ZapWidget zw = GameObject.Instantiate(zapPrefab).GetComponent<ZapWidget>();
		zw.transform.parent = SceneManager.Instance.rootObject.transform;
		zw.transform.localPosition = new Vector3(0, 0, -25);
		zw.transform.localPosition = Utils.SnapToInt(zw.transform.localPosition);
		zw.Setup(false, movementGrid);
		Destroy(zw.gameObject);
	}
	
	public static TargetManager Instance
	{
		get { return GetInstance<TargetManager>(ref instance); }
		private set {}
	}
	
	[Serializable]
	public class MovementCell
	{
		public Vector2 position = Vector2.zero;
		public List<Target> targets = new List<Target>();
		public MovementCell left;
		public MovementCell right;
		public MovementCell up;
		public MovementCell down;
	}
	
	public void RegisterTarget(Target target)
	{	
		if (targets.Contains(target) || SceneManager.Instance.guiObjects == null)
			return;
		targets.Add(target);
		
		// calculate closest cell
		// scale disparity does odd things to the actual coordinates
		float distance = float.MaxValue;
		MovementCell closest = null;
		Vector2 p2 = new Vector2(target.gameObject.transform.position.x, target.gameObject.transform.position.y);
		foreach (MovementCell mc in movementGrid)
		{
			Vector2 p1 = new Vector2(mc.position.x, mc.position.y);
			p1 += SceneManager.Instance.guiObjects.offset;
			float newDist = Vector2.SqrMagnitude(p2-p1);
			if (newDist < distance)
			{
				closest = mc;
				distance = newDist;
			}
		}
		closest.targets.Add(target);
		targetCell.Add(target, closest);
	}
	
	public void UnregisterTarget(Target target, bool killed = false)
	{
		if (targets.Contains(target))
		{
			// Only listed targets are removed, so a repeat call changes nothing. onKill fires only
			// when killed is true, as TargetDeath passes.
			targetCell[target].targets.Remove(target);
			targetCell.Remove(target);
			targets.Remove(target);
			if (killed && onKill != null)
				onKill();
		}
	}
	
	public void TargetHit(Target target)
	{
		if (onTargetHit != null)
			onTargetHit();
	}
	
	public void RegisterHit(Target target)
	{
		zapWidget.Hit();
		if (onHit != null)
			onHit();
		else
			Debug.Log("Hit by " + target.gameObject.name);
	}
	
	public MovementCell CurrentCell(Target target)
	{
		if (targetCell.ContainsKey(target))
			return targetCell[target];
		
		return null;
	}
	
	/// <summary>
	/// Moves the target from its old cell's list to mc and remaps it; the target must already have
	/// a cell.
	/// </summary>
	public void SwitchCells(Target target, MovementCell mc)
	{
		targetCell[target].targets.Remove(target);
		targetCell.Remove(target);
		mc.targets.Add(target);
		targetCell.Add(target, mc);
	}
	
	/// <summary>
	/// Drops the event subscribers and, with destroy, the target GameObjects. Cell lists are
	/// emptied but the grid itself is kept for the next round.
	/// </summary>
	public void Clear(bool destroy = false)
	{
		active = false;
		onKill = null;
		onHit = null;
		onClear = null;
		
		if (destroy)
		{
			foreach (Target t in targets)
				Destroy(t.gameObject);
		}
		targets.Clear();
		
		targetCell.Clear();
		foreach (var mc in movementGrid)
			mc.targets.Clear();
		
		if (zapWidget != null)
		{
			MenuManager.PopMenuIf(zapWidget);
			Destroy(zapWidget.gameObject);
		}
		zapWidget = null;
	}
	
	void Update()
	{
		if (SceneManager.Instance.Paused || !active)
			return;
		
		// Clearing is detected on the frame after the last target unregisters.
		if (targets.Count == 0)
		{
			if (onClear != null)
				onClear();
			active = false;
			
			MenuManager.PopMenuIf(zapWidget);
			Destroy(zapWidget.gameObject);
		}
		else
		{
			for (int i=0; i<targets.Count; i++)
			{
				targets[i].UpdateTarget();
			}
		}
	}
}
