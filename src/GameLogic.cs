/*
 * Scene-wide state machine; Awake publishes it as Instance, then initializes it.
 */
using UnityEngine;

public class GameLogic : StateMachine 
{ 
	public static GameLogic Instance;

	public void Awake()
	{
		Instance = this;
		Initialize();
	}
}
