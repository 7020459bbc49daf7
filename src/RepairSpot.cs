/*
 * Shows a damage marker on screen. Startup sets its type, area and timer, and Engine spots drain
 * the timer each physics step, shown through the fill images. Matching input destroys the spot,
 * raises OnSpotFixed and repairs the area. Running out of time raises OnDamageTaken and fails the
 * repair. OnDisable repairs the area when the spot is removed some other way, and isDisabled keeps
 * that from reporting twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepairSpot : MonoBehaviour
{
    [SerializeField] Image fillImage;
    [SerializeField] Image outline;

    [SerializeField] Animator anim;

    float currentMaxDuration;
    float currentDuration;
    DamageType type;

    RepairArea area;

    bool isDisabled;

    private void OnEnable()
    {
        SetOutlineActive(false);
        fillImage.fillAmount = 1;
        outline.fillAmount = 1;
        isDisabled = false;
    }

    private void OnDisable()
    {
        if (!isDisabled)
        {
            SetRepaired(true);
        }
    }

    private void FixedUpdate()
    {
        // Only Engine timers drain; other types stay full until fixed.
        if(type == DamageType.Engine)
        {
            currentDuration -= Time.fixedDeltaTime;
        }

        // Fill is the remaining fraction; for example, 3 of 4 seconds gives 0.75.
        fillImage.fillAmount = currentDuration / currentMaxDuration;
        outline.fillAmount = fillImage.fillAmount;

        if(currentDuration < 0 && !isDisabled)
        {
            // isDisabled is set before Destroy so OnDisable does not also report a successful
            // repair.
            isDisabled = true;
            Invoke("SetRepaired", 0.7f);
            Destroy(gameObject);
            GameplayEvents.Instance.OnDamageTaken?.Invoke();
            SetRepaired(false);
        }
    }

    private void SetRepaired()
    {
        if(type != DamageType.Engine)
        {
            area.SetRepaired(true);
        }
    }

    private void SetRepaired(bool value)
    {
        area.SetRepaired(value);
    }

    public void Startup(RepairArea area, DamageType type, float duration)
    {
        currentMaxDuration = duration;
        currentDuration = currentMaxDuration;

        // The animator receives the type's enum value as a float.
        anim.SetFloat("Id", (int)type);

        this.type = type;
        this.area = area;
    }


    public void ReceiveInput(int id)
    {
        // Only input whose id equals the type's enum value fixes the spot.
        if((int)type == id)
        {
            isDisabled = true;
            Destroy(gameObject);
            GameplayEvents.Instance.OnSpotFixed?.Invoke();
            SetRepaired(true);
        }
    }

    public void SetOutlineActive(bool value) => outline.enabled = value;
}
