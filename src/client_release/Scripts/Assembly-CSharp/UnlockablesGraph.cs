/*
 * Builds a horizontal row of group displayers for one world unit. Groups already under the unit
 * come first, then up to a capped number of still-locked groups, all spaced evenly. A coroutine
 * refreshes the unit value every 0.1 seconds and switches locked displayers to the unlocked look
 * as they fall under the unit. Arrow clicks and gamepad hovers scroll the row one step at a time,
 * and _clicksArrowNum tracks the steps taken to the right.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace SpaceCraft
{
  public class UnlockablesGraph : MonoBehaviour
  {
    [SerializeField]
    private int _numberOfNextToUnlockDisplayed = 50;
    [SerializeField]
    private float _distanceBetweenGroups = 120f;
    [SerializeField]
    private int _hideRightArrowIfLessThan = 7;
    public DataConfig.WorldUnitType worldUnitType;
    public TextMeshProUGUI unitLabel;
    public TextMeshProUGUI unitValue;
    public GameObject groupDisplayer;
    public RectTransform listRectTransform;
    public Image unitIcon;
    public GameObject arrowLeft;
    public GameObject arrowRight;
    /// <summary>
    /// Static caches shared by every graph and fetched once.
    /// </summary>
    private static WorldUnitsHandler _worldUnitsHandler;
    private static VisualsResourcesHandler _visualsResourcesHandler;
    /// <summary>
    /// Steps scrolled to the right, clamped between 0 and the displayer count less one. It doubles
    /// as the slot index the gamepad should sit on.
    /// </summary>
    private int _clicksArrowNum;
    private int _totalItems;
    /// <summary>
    /// Locked displayers keyed by group, so the refresh coroutine can unlock them in place.
    /// </summary>
    private Dictionary<Group, GroupDisplayer> _allLockedGroupDisplayersByGroup;
    private UnlockingHandler _unlockingHandler;
    private Vector3 _originalListPosition;
    private int _unlockedCounter;
    private List<UnityEngine.UI.Selectable> _selectables = new List<UnityEngine.UI.Selectable>();

    private void Start()
    {
      this.arrowLeft.SetActive(false);
      // Start runs after the first OnEnable has built the row; this recorded position lets later
      // enables reset the scroll.
      this._originalListPosition = this.listRectTransform.position;
      if (this._unlockedCounter <= 2)
        return;
      this.arrowLeft.SetActive(true);
      // Scrolls right one step fewer than the number of unlocked groups: with 5 unlocked, that is
      // 4 steps, leaving _clicksArrowNum at 4.
      for (int index = 0; index < this._unlockedCounter - 1; ++index)
        this.ClickOnceArrow(true);
    }

    private void OnEnable()
    {
      this.unitLabel.text = Readable.GetWorldUnitLabel(this.worldUnitType);
      this._unlockingHandler = Managers.GetManager<UnlockingHandler>();
      this._selectables.Clear();
      if (UnlockablesGraph._visualsResourcesHandler == null)
        UnlockablesGraph._visualsResourcesHandler = Managers.GetManager<VisualsResourcesHandler>();
      this.unitIcon.sprite = UnlockablesGraph._visualsResourcesHandler.GetUnitSprite(this.worldUnitType);
      if (UnlockablesGraph._worldUnitsHandler == null)
        UnlockablesGraph._worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
      // Clears the previous row so repeated enables do not stack displayers.
      GameObjects.DestroyAllChildren(this.listRectTransform.gameObject);
      List<Group> underUnit = this._unlockingHandler.GetUnlockableGroupsUnderUnit(this.worldUnitType);
      List<Group> overUnit = this._unlockingHandler.GetUnlockableGroupsOverUnit(this.worldUnitType);
      // The total counts every over-unit group, even those beyond the display cap.
      this._totalItems = underUnit.Count + overUnit.Count;
      if (this._totalItems <= this._hideRightArrowIfLessThan)
        this.arrowRight.SetActive(false);
      GroupInfosDisplayerBlocksSwitches unlockedBlocksToDisplay = new GroupInfosDisplayerBlocksSwitches();
      unlockedBlocksToDisplay.showDescription = true;
      unlockedBlocksToDisplay.showUnits = true;
      unlockedBlocksToDisplay.showMultipliers = true;
      WindowsGamepadHandler windowsGamepadHandler = Managers.GetManager<WindowsGamepadHandler>();
      this._unlockedCounter = 0;
      foreach (Group group in underUnit)
      {
        GameObject displayer = Object.Instantiate<GameObject>(this.groupDisplayer, this.listRectTransform);
        displayer.GetComponent<GroupDisplayer>().SetGroupAndUpdateDisplay(group, false);
        // Unlocked groups sit at distance × index, so with a spacing of 120 the third one is at
        // 240.
        displayer.GetComponent<RectTransform>().localPosition = new Vector3(this._distanceBetweenGroups * this._unlockedCounter, 0.0f, 0.0f);
        displayer.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(group, unlockedBlocksToDisplay);
        displayer.AddComponent<EventGamepadAction>().SetEventGamepadAction(null);
        // The last argument is the displayer's slot index, which OnGroupHoverViaGamepad compares
        // with the scroll position.
        displayer.AddComponent<EventGamepadHover>().SetEventGamepadHover(this.OnGroupHoverViaGamepad, null, null, this._unlockedCounter);
        windowsGamepadHandler.SelectForController(displayer, true, false);
        this._selectables.Add(displayer.GetComponentInChildren<UnityEngine.UI.Selectable>());
        ++this._unlockedCounter;
      }
      GroupInfosDisplayerBlocksSwitches lockedBlocksToDisplay = new GroupInfosDisplayerBlocksSwitches();
      lockedBlocksToDisplay.showDescription = true;
      lockedBlocksToDisplay.showUnlockables = true;
      int lockedCounter = 0;
      this._allLockedGroupDisplayersByGroup = new Dictionary<Group, GroupDisplayer>();
      foreach (Group group in overUnit)
      {
        GameObject displayer = Object.Instantiate<GameObject>(this.groupDisplayer, this.listRectTransform);
        displayer.GetComponent<GroupDisplayer>().SetGroupAndUpdateDisplay(group, true, false, true);
        displayer.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(group, lockedBlocksToDisplay);
        displayer.AddComponent<EventGamepadAction>().SetEventGamepadAction(null);
        displayer.AddComponent<EventGamepadHover>().SetEventGamepadHover(this.OnGroupHoverViaGamepad, null, null, lockedCounter + this._unlockedCounter);
        this._allLockedGroupDisplayersByGroup[group] = displayer.GetComponent<GroupDisplayer>();
        // Locked groups continue after the unlocked ones: with 4 unlocked and a spacing of 120,
        // the first locked group is at 480.
        displayer.GetComponent<RectTransform>().localPosition = new Vector3(underUnit.Count * this._distanceBetweenGroups + this._distanceBetweenGroups * lockedCounter, 0.0f, 0.0f);
        this._selectables.Add(displayer.GetComponentInChildren<UnityEngine.UI.Selectable>());
        // The first locked displayer gets controller selection only when there are no unlocked
        // groups.
        if (this._unlockedCounter == 0 && lockedCounter == 0)
          windowsGamepadHandler.SelectForController(displayer, true, false);
        ++lockedCounter;
        if (lockedCounter == this._numberOfNextToUnlockDisplayed)
          break;
      }
      this.StartCoroutine(this.UpdateUnitsValuesAndDisplay(0.1f));
      // _originalListPosition is still zero on the first enable, so this block runs only on later
      // enables with a controller. It resets the row to its start and repeats the scroll that
      // Start performs.
      if (!GamepadConfig.Instance.GetIsUsingController() || !(this._originalListPosition != Vector3.zero))
        return;
      this.listRectTransform.position = this._originalListPosition;
      this._clicksArrowNum = 0;
      if (this._unlockedCounter <= 2)
        return;
      this.arrowLeft.SetActive(true);
      for (int index = 0; index < this._unlockedCounter - 1; ++index)
        this.ClickOnceArrow(true);
    }

    private IEnumerator UpdateUnitsValuesAndDisplay(float timeRepeat)
    {
      WaitForSeconds wait = new WaitForSeconds(timeRepeat);
      while (true)
      {
        this.unitValue.text = UnlockablesGraph._worldUnitsHandler.GetUnit(this.worldUnitType).GetValueString();
        foreach (Group group in this._unlockingHandler.GetUnlockableGroupsUnderUnit(this.worldUnitType))
        {
          // Groups now under the unit that were built as locked switch to the unlocked look;
          // groups not in the map are skipped.
          if (this._allLockedGroupDisplayersByGroup.ContainsKey(group))
            this._allLockedGroupDisplayersByGroup[group].SetLockedDisplay(false);
        }
        yield return wait;
      }
    }

    public void ClickOnceArrow(bool isRight)
    {
      // One step is 120 scaled by the first child's world scale, so the move matches the row's
      // size on screen.
      float x = this.listRectTransform.transform.GetChild(0).transform.lossyScale.x * 120f;
      if (isRight)
        x = -x;
      this.listRectTransform.position = this.listRectTransform.position + new Vector3(x, 0.0f, 0.0f);
      this._clicksArrowNum += isRight ? 1 : -1;
      this._clicksArrowNum = Mathf.Clamp(this._clicksArrowNum, 0, Mathf.Max(0, this._selectables.Count - 1));
      this.arrowLeft.SetActive(this._clicksArrowNum > 0);
      // The right arrow stays visible while fewer than _totalItems - 3 steps have been taken; with
      // 10 items it hides at step 7.
      this.arrowRight.SetActive(this._clicksArrowNum < this._totalItems - 3);
    }

    private void OnGroupHoverViaGamepad(WorldObject worldObject, Group group, int referenceInt)
    {
      // Hovering a neighbour of the current slot scrolls one step toward it; for example, at step
      // 3, hovering slot 4 scrolls right.
      if (math.abs(referenceInt - this._clicksArrowNum) == 1)
        this.ClickOnceArrow(referenceInt > this._clicksArrowNum);
      else
      {
        if (referenceInt == this._clicksArrowNum)
          return;
        // Hovering a slot further away puts the selection back on the current slot, so the gamepad
        // moves one slot at a time.
        EventSystem.current.SetSelectedGameObject(this._selectables[this._clicksArrowNum].gameObject);
      }
    }
  }
}
