/*
 * A StepDialog subtype that adds no members of its own.
 */
using UnityEngine;

public class Map_Dialog : StepDialog {
}
