/*
 * A StepDialog subtype exposing one inspector-assigned GameObject slot.
 */
using UnityEngine;

public class Blank_Dialog : StepDialog
{
    public GameObject[] buttonTag = new GameObject[1];
}
