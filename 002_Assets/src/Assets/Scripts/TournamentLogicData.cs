/*
 * Singleton holding tournament type, day and status; TournamentInfoInterface sets day.
 */
using UnityEngine;

public class TournamentLogicData : Singleton<TournamentLogicData>
{
    public string type;
    public string day;
    public int status;
}	
