/*
 * Acts as a scene-wide event hub. One instance, stored in Awake, exposes public delegate fields
 * that scripts subscribe to in Start and invoke directly. This relies on Awake running before
 * those Start calls.
 */
using UnityEngine;

public class GameplayEvents : MonoBehaviour
{
    public delegate void Event();
    public delegate void FloatEvent(float value);
    public delegate void IntEvent(int value);

    static GameplayEvents instance;

    public Event OnDamageTaken;
    public Event OnSpotFixed;
    public Event OnGamePreReset;
    public Event OnGameReset;
    public Event OnGameResetLate;

    public IntEvent OnHealthChange;
    public FloatEvent OnOxygenChange;

    public static GameplayEvents Instance => instance;

    private void Awake()
    {
        instance = this;
    }
}
