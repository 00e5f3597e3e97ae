using UnityEngine;

namespace SpaceCraft.Host
{
    // The texts shown in the world at what the player aims at (DisplayersHandler hands them out): the item name
    // (ItemWorldDislpayer, written one character at a time), the action hint (TextWorldDisplayer) and the icon filling in
    // on a wreck's piece (IconWorldDisplayer, shown by ActionTooltip), hidden until shown.
    public static class WorldDisplayersBuilder
    {
        public static void Build(DisplayersHandler displayers)
        {
            GameObject itemCanvas = Ui.Canvas("ItemWorldDisplayer", displayers.gameObject);
            ItemWorldDislpayer item = itemCanvas.AddComponent<ItemWorldDislpayer>();
            item.textHelperOneCharAtTime = Ui.Text("ItemName", itemCanvas).gameObject.AddComponent<TextHelperOneCharAtTime>();
            item.losange = Ui.Image("Losange", itemCanvas);
            itemCanvas.SetActive(false);
            displayers.itemWorldDisplayer = item;

            GameObject textCanvas = Ui.Canvas("TextWorldDisplayer", displayers.gameObject);
            TextWorldDisplayer text = textCanvas.AddComponent<TextWorldDisplayer>();
            text.textContainer = Ui.Text("ActionText", textCanvas);
            text.losange = Ui.Image("Losange", textCanvas);
            text.background = Ui.Node("Background", textCanvas);
            textCanvas.SetActive(false);
            displayers.textWorldDisplayer = text;

            GameObject iconCanvas = Ui.Canvas("IconWorldDisplayer", displayers.gameObject);
            IconWorldDisplayer icon = iconCanvas.AddComponent<IconWorldDisplayer>();
            icon.iconContainer = Ui.Image("Icon", iconCanvas);
            icon.iconDeconstruct = GroupAssets.Icon("Deconstruct");
            iconCanvas.SetActive(false);
            displayers.iconWorldDisplayer = icon;
        }
    }
}
