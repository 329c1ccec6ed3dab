/*
 * Queues dialogue lines read from JSON arrays, shows them one at a time in the guide dialog box,
 * and calls back with Agree once the queue is empty. A static instance serves the static Add and
 * Show, while AddStory and ShowStory on other instances mark their lines as playback. Each
 * dialog's own callback destroys it and shows the next line, so lines run in the order they were
 * added.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// Stage story: dialogue lines (objects with the Dialogue field names) shown one by one in the guide dialog box.
public class DialogueShow
{
    private const string DIALOG_PATH = "Guide/White_Dialog";

    private static DialogueShow s_pobjStageStory = new DialogueShow();

    private Queue<Dialogue> m_queDialogues = new Queue<Dialogue>();
    /// <summary>
    /// Called once when the queue runs out; cleared before the call so that a ShowStory made inside
    /// it can set a new one.
    /// </summary>
    private MessageBox.MessageBoxCallback m_pfunCallback = null;

    public static void Add(JsonData pobjDialogues)
    {
        s_pobjStageStory.Append(pobjDialogues, false);
    }

    public static void Show(MessageBox.MessageBoxCallback cb)
    {
        s_pobjStageStory.ShowStory(cb);
    }

    public void StoryClear()
    {
        m_queDialogues.Clear();
    }

    // A replayed story (the map's story button) can be skipped.
    public void AddStory(JsonData pobjDialogues)
    {
        Append(pobjDialogues, true);
    }

    public void ShowStory(MessageBox.MessageBoxCallback cb)
    {
        m_pfunCallback = cb;
        ShowNext();
    }

    private void Append(JsonData pobjDialogues, bool bPlayback)
    {
        // Anything but a JSON array is ignored without error.
        if (pobjDialogues == null || !pobjDialogues.IsArray)
        {
            return;
        }

        for (int i = 0; i < pobjDialogues.Count; i++)
        {
            JsonData pobjLine = pobjDialogues[i];
            Dialogue dialogue = new Dialogue();
            dialogue.strId = Read(pobjLine, "strId");
            dialogue.content = Read(pobjLine, "content");
            dialogue.leftPerson = Read(pobjLine, "leftPerson");
            dialogue.rightPerson = Read(pobjLine, "rightPerson");
            dialogue.leftName = Read(pobjLine, "leftName");
            dialogue.rightName = Read(pobjLine, "rightName");
            dialogue.isPlayback = bPlayback;
            m_queDialogues.Enqueue(dialogue);
        }
    }

    private static string Read(JsonData pobjLine, string strKey)
    {
        // A missing key or a null value gives null rather than a string.
        if (!pobjLine.Contains(strKey) || pobjLine[strKey] == null)
        {
            return null;
        }
        return pobjLine[strKey].ToString();
    }

    private void ShowNext()
    {
        if (m_queDialogues.Count == 0)
        {
            MessageBox.MessageBoxCallback cb = m_pfunCallback;
            m_pfunCallback = null;
            if (cb != null)
            {
                cb((int)MessageBox.ButtonOperation.Agree);
            }
            return;
        }

        Dialogue dialogue = m_queDialogues.Dequeue();
        UISystem.Instance.CreateDialogGuideBox(DIALOG_PATH, delegate(GameObject pobjDialog)
        {
            // If the dialog box cannot be created, the remaining lines are dropped and the
            // callback runs at once.
            if (pobjDialog == null)
            {
                m_queDialogues.Clear();
                ShowNext();
                return;
            }

            StepDialog step = pobjDialog.GetComponent<StepDialog>();
            step.Init(dialogue, DIALOG_PATH);
            step.SetCallback(delegate(int ret)
            {
                UISystem.Instance.DestroyGuideDialog(pobjDialog);
                ShowNext();
            });
        });
    }
}
