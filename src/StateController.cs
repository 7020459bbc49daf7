using UnityEngine;

public class StateController : MonoBehaviour
{
    /// <summary>
    /// Only oxygen mode changes state; otherwise the value stays where it was set.
    /// </summary>
    [SerializeField] private bool isOxygen;
    [SerializeField] private float state;
    [SerializeField] private float max;  // max value of state

    [SerializeField] private float damageVel;  // how fast the state decrease
    [SerializeField] private float healVel;  // how fast it'll restore

    [SerializeField] private int damagedEquipment;

    // Start is called before the first frame update
    void Start()
    {
        setStateToMax();
    }

    // Update is called once per frame
    void Update()
    {
        changeState();
    }

    private void changeState()
    {
        // this is a reductive state (oxygen for example), so it'll heal the entire time, except when there's any damaged equipment
        if (isOxygen)
        {
            if (damagedEquipment > 0)  // if there's any broken, primary object
            {
                // Drain scales with the damaged count, e.g. damageVel 2 with 3 damaged items loses
                // 6 per second.
                state -= damageVel * Time.deltaTime * damagedEquipment;
            }
            else  // if there's not
            {
                // Healing can pass max for one frame; the next frame sets it back to max.
                if (state < max)
                {
                    state += healVel * Time.deltaTime;
                }
                else
                {
                    state = max;
                }
            }
        }
    }

    public void SetDamagedEquipment(int value) => this.damagedEquipment = value;

    public void repairEquipment()
    {
        // The count never goes below zero.
        if (damagedEquipment >= 1)
        {
            damagedEquipment--;
        }
    }

    public void setStateToMax()
    {
        state = max;
    }

    // Getter of state, but normalized by the max value
    public float getState()
    {
        return state / max;
    }
}
