/*
 * Queues reward strings and shows them one Slider_MsgBox at a time. Each box's callback calls Show
 * again, so boxes follow until the queue is empty, and then the caller's callback gets Agree. If a
 * box fails to be created, the queue is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

// Rewards ("Kind_value[_value]") shown one after another in sliding boxes.
public class BonusShow
{
    private static Queue<string> s_queBonus = new Queue<string>();

    public static void AddBonus(string strBonus)
    {
        s_queBonus.Enqueue(strBonus);
    }

    public static int GetCount()
    {
        return s_queBonus.Count;
    }

    public static void Show(MessageBox.MessageBoxCallback cb)
    {
        Show(UISystem.Layer.Layer_MessageBox_Low, cb);
    }

    public static void Show(UISystem.Layer eLayer, MessageBox.MessageBoxCallback cb)
    {
        // Hit both when nothing was queued and at the end of the chain.
        if (s_queBonus.Count == 0)
        {
            if (cb != null)
            {
                cb((int)MessageBox.ButtonOperation.Agree);
            }
            return;
        }

        // Split before the box exists, e.g. "Card_123" gives kind Card and value 123.
        string[] aryBonus = s_queBonus.Dequeue().Split('_');
        UISystem.Instance.CreateMessageBox("CommonWindows/Slider_MsgBox", eLayer, delegate(GameObject layer)
        {
            if (layer == null)
            {
                // Dropping the rest ends the chain.
                s_queBonus.Clear();
                return;
            }

            Slider_MsgBox box = layer.GetComponent<Slider_MsgBox>();
            box.Init("MessageBoxContent");
            Fill(box, aryBonus);
            box.SetCallback(delegate(int ret)
            {
                Show(eLayer, cb);
            });
        });
    }

    // Title "bonus_<Kind>" filled with the values; a card or rune shows its picture, name and stars.
    private static void Fill(Slider_MsgBox box, string[] aryBonus)
    {
        string strKind = aryBonus[0];
        // Everything after the kind becomes a title parameter; a string without '_' gives none.
        string[] aryValues = new string[aryBonus.Length - 1];
        System.Array.Copy(aryBonus, 1, aryValues, 0, aryValues.Length);

        // Kinds ending in Card, plus Cards and CardChip, show a card picture, the head picture for
        // CardChip; a known card's name replaces the id.
        if (aryValues.Length > 0 && (strKind.EndsWith("Card") || strKind == "Cards" || strKind == "CardChip"))
        {
            box.Set("SetTexture", strKind == "CardChip" ? Common.GetCardHeadPath(aryValues[0]) : Common.GetCardImgPath(aryValues[0]));
            CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(aryValues[0]);
            if (card != null)
            {
                aryValues[0] = card.CardName;
                box.Set("SetStar", card.Star);
            }
        }
        else if (aryValues.Length > 0 && strKind == "Rune")
        {
            box.Set("SetTexture", Common.GetRuneImgPath(aryValues[0]));
            RuneInfo rune = Singleton<RuneDataBase>.Instance.GetRuneForID(aryValues[0]);
            if (rune != null)
            {
                aryValues[0] = rune.RuneName;
                box.Set("SetStar", rune.Star);
            }
        }

        box.Set("SetTitle", "bonus_" + strKind);
        box.Set("FillTitle", aryValues);
    }
}
