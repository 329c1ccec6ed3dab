using UnityEngine;

// The floating line of a legion-battle duel: 0 left won, 1 right won, 2 the named side fled, 3 both fell.
public class TextResult : MonoBehaviour
{
    public StringIDLabel m_pobjLabel = null;

    public void SetText(string strLeft, string strRight, int n32Kind)
    {
        m_pobjLabel.stringID = "legionAttackResult" + n32Kind;
        m_pobjLabel.Format(strLeft ?? strRight ?? string.Empty, strRight ?? string.Empty);
        Destroy(gameObject, 2f);
    }
}
