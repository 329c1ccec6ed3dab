/*
 * Interface for pausable UI objects that also accept string control commands.
 */
using UnityEngine;

public interface IUIWrapper
{
    void Pause();
    void Resume();
    bool IsPaused();
    void Control( string param );
}
