/*
 * Effect variant that shows a signed number on a label.
 */
using UnityEngine;

public class Effect_FloatNumber : Effect
{
    public UILabel m_pobjLabel;

    private void SetNumber(int number)
    {
        // Positives get a plus sign, e.g. 5 gives "+5"; zero and negatives print as is, e.g. -3
        // gives "-3".
        if (number > 0)
        {
            m_pobjLabel.text = "+" + number;
        }
        else
        {
            m_pobjLabel.text = number.ToString();
        }
    }
}
