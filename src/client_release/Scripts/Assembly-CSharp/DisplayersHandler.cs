/*
 * Holds inspector-assigned references to six world and UI displayer components and hands them out
 * through plain getters, so other code reaches every displayer through this one component. Each
 * getter returns whatever is assigned, including null if that slot was left empty.
 */
using UnityEngine;

namespace SpaceCraft
{
  public class DisplayersHandler : MonoBehaviour
  {
    public ItemWorldDislpayer itemWorldDisplayer;
    public IconWorldDisplayer iconWorldDisplayer;
    public GroupInfosDisplayer groupInfosDisplayer;
    public TextWorldDisplayer textWorldDisplayer;
    public BuilderDisplayer builderDisplayer;
    public InformationsDisplayer informationsDisplayer;

    public ItemWorldDislpayer GetItemWorldDisplayer() { return itemWorldDisplayer; }
    public GroupInfosDisplayer GetGroupInfosDisplayer() { return groupInfosDisplayer; }
    public IconWorldDisplayer GetIconWorldDisplayer() { return iconWorldDisplayer; }
    public TextWorldDisplayer GetTextWorldDisplayer() { return textWorldDisplayer; }
    public BuilderDisplayer GetBuilderDisplayer() { return builderDisplayer; }
    public InformationsDisplayer GetInformationsDisplayer() { return informationsDisplayer; }
  }
}
