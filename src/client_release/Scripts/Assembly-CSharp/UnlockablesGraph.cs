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
    private static WorldUnitsHandler _worldUnitsHandler;
    private static VisualsResourcesHandler _visualsResourcesHandler;
    private int _clicksArrowNum;
    private int _totalItems;
    private Dictionary<Group, GroupDisplayer> _allLockedGroupDisplayersByGroup;
    private UnlockingHandler _unlockingHandler;
    private Vector3 _originalListPosition;
    private int _unlockedCounter;
    private List<UnityEngine.UI.Selectable> _selectables = new List<UnityEngine.UI.Selectable>();

    private void Start()
    {
      this.arrowLeft.SetActive(false);
      this._originalListPosition = this.listRectTransform.position;
      if (this._unlockedCounter <= 2)
        return;
      this.arrowLeft.SetActive(true);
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
      GameObjects.DestroyAllChildren(this.listRectTransform.gameObject);
      List<Group> underUnit = this._unlockingHandler.GetUnlockableGroupsUnderUnit(this.worldUnitType);
      List<Group> overUnit = this._unlockingHandler.GetUnlockableGroupsOverUnit(this.worldUnitType);
      this._totalItems = underUnit.Count + overUnit.Count;
      if (this._totalItems <= this._hideRightArrowIfLessThan)
        this.arrowRight.SetActive(false);
      GroupInfosDisplayerBlocksSwitches blocksToDisplay = new GroupInfosDisplayerBlocksSwitches();
      blocksToDisplay.showDescription = true;
      blocksToDisplay.showUnits = true;
      blocksToDisplay.showMultipliers = true;
      WindowsGamepadHandler manager = Managers.GetManager<WindowsGamepadHandler>();
      this._unlockedCounter = 0;
      foreach (Group key in underUnit)
      {
        GameObject gameObject = Object.Instantiate<GameObject>(this.groupDisplayer, this.listRectTransform);
        gameObject.GetComponent<GroupDisplayer>().SetGroupAndUpdateDisplay(key, false);
        Vector3 vector3 = new Vector3(this._distanceBetweenGroups * this._unlockedCounter, 0.0f, 0.0f);
        gameObject.GetComponent<RectTransform>().localPosition = vector3;
        gameObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(key, blocksToDisplay);
        gameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(null);
        gameObject.AddComponent<EventGamepadHover>().SetEventGamepadHover(this.OnGroupHoverViaGamepad, null, null, this._unlockedCounter);
        manager.SelectForController(gameObject, true, false);
        this._selectables.Add(gameObject.GetComponentInChildren<UnityEngine.UI.Selectable>());
        ++this._unlockedCounter;
      }
      GroupInfosDisplayerBlocksSwitches blocksToDisplay1 = new GroupInfosDisplayerBlocksSwitches();
      blocksToDisplay1.showDescription = true;
      blocksToDisplay1.showUnlockables = true;
      int num = 0;
      this._allLockedGroupDisplayersByGroup = new Dictionary<Group, GroupDisplayer>();
      foreach (Group current in overUnit)
      {
        GameObject gameObject = Object.Instantiate<GameObject>(this.groupDisplayer, this.listRectTransform);
        gameObject.GetComponent<GroupDisplayer>().SetGroupAndUpdateDisplay(current, true, false, true);
        gameObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(current, blocksToDisplay1);
        gameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(null);
        gameObject.AddComponent<EventGamepadHover>().SetEventGamepadHover(this.OnGroupHoverViaGamepad, null, null, num + this._unlockedCounter);
        this._allLockedGroupDisplayersByGroup[current] = gameObject.GetComponent<GroupDisplayer>();
        Vector3 vector3 = new Vector3(underUnit.Count * this._distanceBetweenGroups + this._distanceBetweenGroups * num, 0.0f, 0.0f);
        gameObject.GetComponent<RectTransform>().localPosition = vector3;
        this._selectables.Add(gameObject.GetComponentInChildren<UnityEngine.UI.Selectable>());
        if (this._unlockedCounter == 0 && num == 0)
          manager.SelectForController(gameObject, true, false);
        ++num;
        if (num == this._numberOfNextToUnlockDisplayed)
          break;
      }
      this.StartCoroutine(this.UpdateUnitsValuesAndDisplay(0.1f));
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
        foreach (Group current in this._unlockingHandler.GetUnlockableGroupsUnderUnit(this.worldUnitType))
        {
          if (this._allLockedGroupDisplayersByGroup.ContainsKey(current))
            this._allLockedGroupDisplayersByGroup[current].SetLockedDisplay(false);
        }
        yield return wait;
      }
    }

    public void ClickOnceArrow(bool isRight)
    {
      float x = this.listRectTransform.transform.GetChild(0).transform.lossyScale.x * 120f;
      if (isRight)
        x = -x;
      RectTransform listRectTransform = this.listRectTransform;
      listRectTransform.position = listRectTransform.position + new Vector3(x, 0.0f, 0.0f);
      this._clicksArrowNum += isRight ? 1 : -1;
      this._clicksArrowNum = Mathf.Clamp(this._clicksArrowNum, 0, Mathf.Max(0, this._selectables.Count - 1));
      this.arrowLeft.SetActive(this._clicksArrowNum > 0);
      this.arrowRight.SetActive(this._clicksArrowNum < this._totalItems - 3);
    }

    private void OnGroupHoverViaGamepad(WorldObject worldObject, Group group, int referenceInt)
    {
      if (math.abs(referenceInt - this._clicksArrowNum) == 1)
        this.ClickOnceArrow(referenceInt > this._clicksArrowNum);
      else
      {
        if (referenceInt == this._clicksArrowNum)
          return;
        EventSystem.current.SetSelectedGameObject(this._selectables[this._clicksArrowNum].gameObject);
      }
    }
  }
}
