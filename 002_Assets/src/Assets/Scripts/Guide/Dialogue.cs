// One line of a story or tutorial dialogue, as StepDialog shows it.
public class Dialogue
{
    public string strId;
    public string content;
    public string leftPerson;
    public string rightPerson;
    public string leftName;
    public string rightName;
    public string dialogFlyCard;
    public bool isPlayback;
}
