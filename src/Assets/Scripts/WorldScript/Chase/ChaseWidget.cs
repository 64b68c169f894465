/*
 * Runs a stoplight puzzle as a selectable menu: the player picks a stoplight and toggles lights
 * through StoplightControls, and after two toggles (or, in the tutorial, on leaving the controls)
 * the taxi drives to the light chosen by Stoplight.GetNextDirection. Input is off while the taxi
 * moves, and the PixelMover endMoveCallback in place turns it and the indicators back on. An
 * ESCAPE result either spends an allowed failure and jumps the taxi to a random repositionable
 * light, or ends the chase through onEscape. A TRAPPED result ends it through onWin when the leg
 * began at the starting light, otherwise through onTrapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChaseWidget : SetMenu
{
	public Action onWin;
	public Action onEscape;
    public Action onTrapped;
	public Action onFail;
	public Action onFailResume;
	public List<Stoplight> stoplights;
	public Stoplight startingLight;
	public Stoplight currentLight;
	public Stoplight lastLight;
	/// <summary>
	/// Lights toggled in the current turn; MoveTaxi resets it to 0, and TriggerSelected ends the
	/// turn when it reaches 2.
	/// </summary>
	public int toggleCount;
	public PixelMover Taxi;
	public RagePixelSprite TaxiIndicator;
	public RagePixelSprite GoalIndicator;
	public GameObject taxiMoving;
	public StoplightControls controls;
	public RagePixelSprite[] indicators;
	public bool finished;
	/// <summary>
	/// Escapes already forgiven; with the default failsAllowed of 1, the first escape repositions
	/// the taxi and the second calls onEscape.
	/// </summary>
	public int failCounter;

	public Color openColor;
	public Color closeColor;
	public Color onColor;
	public Color offColor;

	public string stopAnim;
	public string selectAnim;
	public string tutorialDialogueFile;
	public string tutorialNode0;
	public string tutorialNode1;
	public string tutorialNode2;
	public string tutorialNode3;
	string launchFile;
	string launchNode;

	public string firstDir = "N";
	public float taxiSpeed = 100.0f;
	public bool takeInput = true;
	public int failsAllowed = 1;
	public bool playTutorial = true;

	/// <summary>
	/// Names toggled this turn, so toggling the same light again undoes it instead of counting
	/// twice.
	/// </summary>
	List<string> triggeredThisTurn = new List<string>();
	/// <summary>
	/// Filled by BuildSetMenu; Dictionary.Add throws on a repeated key, so each stoplight
	/// GameObject can be registered only once.
	/// </summary>
	public Dictionary<GameObject, Stoplight> StoplightForLight = new Dictionary<GameObject, Stoplight>();

	/// <summary>
	/// BuildSetMenu runs first, so every stoplight has had Setup called before TurnOnIndicators
	/// queries the current light.
	/// </summary>
	public void Start()
	{
		rollover = true;
		takeInput = false;
		BuildSetMenu();
		Taxi.transform.position = startingLight.transform.position;
		currentLight = lastLight = startingLight;

		GoalIndicator.transform.position = startingLight.transform.position;
		
		foreach (var stoplight in stoplights) {
			stoplight.openColor = openColor;
            stoplight.closedColor = closeColor;
            stoplight.onColor = onColor;
            stoplight.offColor = offColor;
			stoplight.GetComponent<RagePixelSprite>().PlayNamedAnimation(stopAnim);
		}

        TurnOnIndicators();
        StartCoroutine(DelayIndicators());
	}

	/// <summary>
	/// Staggers the indicator animations by 0.5 s and 0.3 s, then makes the opening move; only the
	/// tutorial path passes first=true and so uses firstDir.
	/// </summary>
	public IEnumerator DelayIndicators()
	{
        var dialogManager = DialogManager.getInstance();

		yield return new WaitForSeconds(0.5f);
		TaxiIndicator.PlayNamedAnimation("active");
		yield return new WaitForSeconds(0.3f);
		GoalIndicator.PlayNamedAnimation("active");

        if (playTutorial) {
            Taxi.endMoveCallback = () => {
                taxiMoving.SetActive(false);
                StartCoroutine(RunTutorial());
            };
            MoveTaxi(true);
        } else {
		    Taxi.endMoveCallback = () => {
			    takeInput = true;
                taxiMoving.SetActive(false);
			    TurnOnIndicators();
		    };
            MoveTaxi();
        }
	}

    /// <summary>
    /// Sets the callback for all later moves, waits for the scene to unpause and for the first
    /// tutorial dialog to close, then launches the controls on the current light.
    /// </summary>
    public IEnumerator RunTutorial()
    {
        Taxi.endMoveCallback = () => {
            takeInput = true;
            taxiMoving.SetActive(false);
            TurnOnIndicators();
        };

        while (SceneManager.Instance.Paused) {
            yield return new WaitForEndOfFrame();
        }

        SceneManager.Instance.LoadDialog(tutorialDialogueFile, tutorialNode0, null, true, true, false);
        // Makes the Showing check below run on a later frame than LoadDialog.
        yield return new WaitForEndOfFrame();
        while (DialogManager.getInstance().Showing) {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.3f);

		// Here toggles only hide indicators, e.g. the first hides indicators[1]; the turn ends
		// when the controls are exited.
		controls.onToggled = (string toggled) => {
            toggleCount++;
			indicators[2 - toggleCount].gameObject.SetActive(false);
		};

		controls.onExited = () => {
			controls.Complete();
			StartCoroutine(EndTutorial());
		};

		controls.Launch(currentLight);
        controls.RunTutorial("S", tutorialDialogueFile, tutorialNode1, tutorialNode2, tutorialNode3);
    }

	public IEnumerator EndTutorial()
	{
        MoveTaxi();
        yield return new WaitForEndOfFrame();
        while (DialogManager.getInstance().Showing) {
            yield return new WaitForEndOfFrame();
        }
        takeInput = true;
    }

    /// <summary>
    /// Runs at the start of each turn: a TRAPPED result while on the starting light fires onWin.
    /// All indicators are shown again because each toggle of a turn hides one.
    /// </summary>
    public void TurnOnIndicators()
    {
		Stoplight target = null;
		Stoplight.DestinationState state;
		currentLight.GetNextDirection(ref target, out state, string.Empty, null);
		if (state == Stoplight.DestinationState.TRAPPED && currentLight == startingLight) {
			if (onWin != null) onWin();
		}

        foreach (var indicator in indicators) {
            indicator.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Turns each stoplight inside the active region into a menu item with a SetTag, a cursor
	/// collider and mouse callbacks, then links items by the stoplights' north, south, west and
	/// east neighbors. Returns false when no item was made.
	/// </summary>
	public override bool BuildSetMenu(string tag = null, bool push = true)
	{
		foreach (var stoplight in stoplights) {
			stoplight.Setup();
		}

		foreach (var stoplight in stoplights) {
			var go = stoplight.gameObject;
			if (go == null) {
				continue;
			}

			if (!InActiveRegion(go)) {
				continue;
			}

			StoplightForLight.Add(go, stoplight);
			var setTag = go.AddComponent<SetTag>();
			setTag.descriptiveName = stoplight.descriptiveName;

			var item = new SetMenuItem();
			item.item = go;

			var cursorCollider = go.GetComponent<CursorCollider>();
			if (cursorCollider == null) {
				var collider = go.AddComponent<BoxCollider2D>();
				cursorCollider = go.AddComponent<CursorCollider>();
				cursorCollider.Colliders.Add(collider);
			}
			cursorCollider.OnMouseEnter = (GameObject enteredObject) => {
				if (Enabled) {
					foreach (var it in menuItems) {
						if (it.item == enteredObject) {
							selected = it;
							HighlightSelection();
							break;
						}
					}
				}
			};

			// Restores the left light's stop animation and passes the selection to whichever light
			// still reports the mouse over it, preferring the smallest local z, e.g. z 2 over z 5.
			cursorCollider.OnMouseExit = (GameObject exitedObject) => {
				if (selected != null) {
					selected.triggered = false;
					if (selected.item == exitedObject && Enabled) {
						selected.item.GetComponent<RagePixelSprite>().PlayNamedAnimation(stopAnim);
						selected = null;
						foreach (var highlight in highlights) {
							highlight.Clear();
						}
						float minZ = float.MaxValue;
						foreach (var menuItem in menuItems) {
							if (menuItem.item.GetComponent<CursorCollider>() != null && menuItem.item.GetComponent<CursorCollider>().HasMouseOver()) {
								if (minZ > menuItem.item.transform.localPosition.z) {
									minZ = menuItem.item.transform.localPosition.z;
									selected = menuItem;
								}
							}
						}
						if (selected != null) {
							HighlightSelection();
						}
					}
				}
			};

			cursorCollider.OnMouseClick = (GameObject clickedObject) => {
				if (clickedObject == selected.item && Enabled) {
					// An already triggered item fires again only once the typewriter has stopped
					// typing and shows only whitespace.
					if (!selected.triggered || (!DialogManager.getInstance().dialogTypewriter.typing && DialogManager.getInstance().dialogTypewriter.Text.Trim().Length == 0)) {
						TriggerSelected();
						if (DialogManager.getInstance().dialogTypewriter != null) {
							DialogManager.getInstance().dialogTypewriter.ignoreNextSet = false;
						}
					}
				}
			};

			menuItems.Add(item);
		}

		for (var i = 0; i < menuItems.Count; ++i) {
			var menuItemBase = menuItems[i];
			for (var j = 0; j < menuItems.Count; ++j) {
				var menuItem = menuItems[j];

				if (menuItem.item.GetComponent<Stoplight>() == menuItemBase.item.GetComponent<Stoplight>().north) {
					menuItemBase.up = menuItem;
				}
				if (menuItem.item.GetComponent<Stoplight>() == menuItemBase.item.GetComponent<Stoplight>().south) {
					menuItemBase.down = menuItem;
				}
				if (menuItem.item.GetComponent<Stoplight>() == menuItemBase.item.GetComponent<Stoplight>().west) {
					menuItemBase.left = menuItem;
				}
				if (menuItem.item.GetComponent<Stoplight>() == menuItemBase.item.GetComponent<Stoplight>().east) {
					menuItemBase.right = menuItem;
				}
			}
			// Text summary such as "U: A, D:  , L: B, R:  , ", with a space for each missing
			// neighbor.
			menuItemBase.neighbors = "U: " + (menuItemBase.up == null ? " " : menuItemBase.up.item.name) + ", D: " + (menuItemBase.down == null ? " " : menuItemBase.down.item.name) + ", L: " + (menuItemBase.left == null ? " " : menuItemBase.left.item.name) + ", R: " + (menuItemBase.right == null ? " " : menuItemBase.right.item.name) + ", ";
		}
		if (menuItems.Count == 0) {
			return false;
		}

		selected = menuItems[0];
		if (highlightSelection) {
			HighlightSelection();
		}

		if (push) {
			MenuManager.PushMenuNextFrame(this);
		}

		InputManager.SetInputBlocked(false);
		return true;
	}

	public override void HandleInput(InputEvent inputEvent)
	{
		if (!takeInput) {
			return;
		} else {
			base.HandleInput(inputEvent);
		}
	}

	/// <summary>
	/// Resets the previous light to its stop animation, plays the select animation on the new one
	/// and shows its descriptiveName, or the object name when that is empty, as rollover text.
	/// </summary>
	protected override void HighlightSelection(bool playSound = true)
	{
		if (lastSelected != null && lastSelected.item != null) {
			lastSelected.item.GetComponent<RagePixelSprite>().PlayNamedAnimation(stopAnim);
		}
		if (selected != null && selected.item != null) {
			selected.item.GetComponent<RagePixelSprite>().PlayNamedAnimation(selectAnim);
			var tag = Selected.item.GetComponent<SetTag>();
			SetRollover(tag.descriptiveName != string.Empty ? tag.descriptiveName : Selected.item.name);
		}
		lastSelected = selected;
		base.HighlightSelection(playSound);

	}

	protected override void TriggerSelected()
	{
		if (!takeInput || finished) {
			return;
		}

		if (selected == null) {
			return;
		}

		selected.item.GetComponent<RagePixelSprite>().PlayNamedAnimation(stopAnim);
		
		// Trace from toggleCount 0: toggling A hides indicators[1] (count 1); toggling A again
		// shows indicators[1] (count 0); toggling A then B hides indicators[1] then indicators[0],
		// and at count 2 the taxi moves.
		controls.onToggled = (string light) => {
			if (triggeredThisTurn.Contains(light)) {
				toggleCount--;
				triggeredThisTurn.Remove(light);
				indicators[1 - toggleCount].gameObject.SetActive(true);
			} else {
				triggeredThisTurn.Add(light);
				toggleCount++;
				indicators[2 - toggleCount].gameObject.SetActive(false);
			}

			if (toggleCount == 2) {
				triggeredThisTurn.Clear();
				controls.Complete();
				MoveTaxi();
				return;
			}

			if (currentLight == startingLight) {
				Stoplight target = null;
				Stoplight.DestinationState state;

				currentLight.GetNextDirection(ref target, out state, string.Empty, null);
				if (state == Stoplight.DestinationState.TRAPPED && currentLight == startingLight) {
					if (onWin != null) onWin();
				}
			}
		};

		// Exiting early keeps the toggles counted so far, since neither toggleCount nor
		// triggeredThisTurn is reset here.
		controls.onExited = () => {
			controls.Complete();
			AudioManager.Instance.PlaySound(confirmSound, 1.0f, false);
		};

		AudioManager.Instance.PlaySound(confirmSound, 1.0f, false);

		controls.Launch(selected.item.GetComponent<Stoplight>());
	}

	/// <summary>
	/// GetNextDirection receives currentLight by ref and sets it for the next turn, while
	/// sourceLight keeps where this leg starts; lastLight changes only after the call, so the call
	/// still sees the previous leg's source. For states other than ESCAPE and TRAPPED the existing
	/// endMoveCallback stays, and it re-enables input.
	/// </summary>
	void MoveTaxi(bool first = false)
	{
		taxiMoving.SetActive(true);
		toggleCount = 0;
		takeInput = false;
		PixelMover.MovePoint mp = new PixelMover.MovePoint();
		mp.relative = false;
		Stoplight sourceLight = currentLight;
		Stoplight.DestinationState state;
		mp.point = currentLight.GetNextDirection(ref currentLight, out state, first ? firstDir : string.Empty, new Stoplight[] { startingLight, lastLight });
		lastLight = sourceLight;

		switch (state) {
			// Handled only when onEscape is set: within the allowance the leg plays and FailText
			// follows, beyond it the chase ends before the move plays.
			case Stoplight.DestinationState.ESCAPE:
				if (onEscape != null) {
					if (failCounter < failsAllowed) {
						failCounter++;
						Taxi.endMoveCallback = () => {
							FailText(sourceLight);
						};
					} else {
						onEscape();
						Taxi.endMoveCallback = null;
						finished = true;
					}
				}
				break;
			// A trap counts as a win only when the leg started at the starting light; either way
			// finished blocks further clicks.
			case Stoplight.DestinationState.TRAPPED:
				if (sourceLight == startingLight && onWin != null) {
					Taxi.endMoveCallback = () => {
						onWin();
					};
				} else if (onTrapped != null) {
					Taxi.endMoveCallback = () => {
						onTrapped();
					};
				}
				finished = true;
				break;
		}

		mp.zDepth = 158f;
		// Travel time is distance over speed, e.g. 200 units at the default taxiSpeed of 100 takes
		// 2 s.
		mp.time = (mp.point - new Vector2(Taxi.transform.position.x, Taxi.transform.position.y)).magnitude / taxiSpeed;
		Taxi.transform.localPosition = new Vector3(Taxi.transform.localPosition.x, Taxi.transform.localPosition.y, -2.0f);
		Taxi.Move(mp);
	}
	
	/// <summary>
	/// When onFail is set, repositioning waits until the dialog typewriter reports it has finished.
	/// </summary>
	void FailText(Stoplight sourceLight)
	{
		if (onFail != null) {
			onFail();
			DialogManager.getInstance().dialogTypewriter.onFinishCallback = () => {
				RepositionTaxi(sourceLight);
			};
		} else {
			RepositionTaxi(sourceLight);
		}
	}

	/// <summary>
	/// Picks a random stoplight marked canReposition other than the failed leg's source; at least
	/// one is needed, since the pick divides by their count.
	/// </summary>
	void RepositionTaxi(Stoplight sourceLight)
	{
		if (onFailResume != null) {
			onFailResume();
		}
		taxiMoving.SetActive(true);

		Taxi.endMoveCallback = null;
		var arr = new List<Stoplight>();
		foreach (var s in stoplights) {
			if (s.canReposition && s != sourceLight) {
				arr.Add(s);
			}
		}
		// Scales Random.value to 0..1000 and wraps it, e.g. 0.4567 gives 456, and 456 % 3 picks
		// index 0.
		var p = arr[(int)(UnityEngine.Random.value * 1000) % arr.Count];
		currentLight = p;

		Taxi.Clear();

		Taxi.endMoveCallback = () => {
			takeInput = true;
			taxiMoving.SetActive(false);
			TurnOnIndicators();
		};

		// A 0.1 s hop to the light's repositionOffset point, then a drive onto the light at
		// taxiSpeed.
		PixelMover.MovePoint mp = new PixelMover.MovePoint();
		mp.point = new Vector2(p.transform.position.x + p.repositionOffset.x, p.transform.position.y + p.repositionOffset.y);
		mp.time = 0.1f;
		mp.relative = false;
		Taxi.Move(mp);
		mp.point = new Vector2(p.transform.position.x, p.transform.position.y);
		mp.zDepth = 158f;
		mp.time = (mp.point - new Vector2(Taxi.transform.position.x, Taxi.transform.position.y)).magnitude / taxiSpeed;
		mp.relative = false;
		Taxi.transform.localPosition = new Vector3(Taxi.transform.localPosition.x, Taxi.transform.localPosition.y, -2.0f);
		Taxi.Move(mp);
	}

	public void Complete()
	{
		MenuManager.PopMenuIf(this);
	}
}
