/*
 * Runs the ship's survival systems every frame. It counts busy repair areas for each system and
 * feeds the counts to the oxygen and energy state controllers. It dims the scene lights with
 * energy and refreshes the HUD and the oxygen screen effects. The oxygen level is broadcast
 * through GameplayEvents so LevelManager can react when it runs out. Reset events pause this loop
 * before the reset, refill both systems during it, and resume it afterward.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    [SerializeField] Animator hud;
    bool hudActive;
    [SerializeField] HudController oxygenBars;
    [SerializeField] HudController energyBars;
    [SerializeField] HudController reactorBars;
    [SerializeField] StateController oxygen;
    [SerializeField] StateController energy;

    [SerializeField] AudioClip openSfx;
    [SerializeField] AudioClip closeSfx;

    [Header("Runtime")]
    [SerializeField] bool active;
    [SerializeField] RepairArea[] oxygenAreas;
    [SerializeField] RepairArea[] energyAreas;
    [SerializeField] Light[] lights;
    [SerializeField] Image blackImage;

    PostProcessVolume postProcessVolume;
    Vignette vignette;

    float[] defaultLightIntensities;

    private void Start()
    {
        hudActive = false;
        active = true;
        // Only Hull areas count as oxygen areas. This overwrites any serialized list, while
        // energyAreas keeps its Inspector assignment.
        oxygenAreas = FindObjectsOfType<RepairArea>().Where(a => a.Type == DamageType.Hull).ToArray();

        // Stored original intensities let lights scale from their full value each frame, not from
        // an already dimmed one.
        defaultLightIntensities = new float[this.lights.Length];
        for(int i = 0; i < this.lights.Length; i++)
        {
            defaultLightIntensities[i] = this.lights[i].intensity;
        }

        //Events
        GameplayEvents.Instance.OnGamePreReset += () => { oxygen.SetDamagedEquipment(0); energy.SetDamagedEquipment(0); active = false; };
        GameplayEvents.Instance.OnGameReset += () => { oxygen.setStateToMax(); energy.setStateToMax(); UpdateHud(); Debug.Log("Called reset!"); };
        GameplayEvents.Instance.OnGameResetLate += () => { active = true; };


        // The vignette is built at runtime and placed in a quick volume with priority 100 on this
        // object's layer.
        vignette = ScriptableObject.CreateInstance<Vignette>();
        vignette.enabled.Override(true);
        vignette.intensity.Override(0.5f);

        postProcessVolume = PostProcessManager.instance.QuickVolume(this.gameObject.layer, 100f, vignette);
    }

    private void Update()
    {
        // Skipped between pre-reset and late reset, so old damage counts don't feed into the
        // freshly refilled states.
        if (!active)
            return;

        //Oxygen
        int damagedEquipment = 0;
        for (int i = 0; i < oxygenAreas.Length; i++)
        {
            if (oxygenAreas[i].IsBusy)
                damagedEquipment++;
        }
        oxygen.SetDamagedEquipment(damagedEquipment);

        // Sent every active frame; LevelManager treats a value at or below zero as death.
        GameplayEvents.Instance.OnOxygenChange?.Invoke(oxygen.getState());

        //Energy
        damagedEquipment = 0;
        for (int i = 0; i < energyAreas.Length; i++)
        {
            if (energyAreas[i].IsBusy)
                damagedEquipment++;
        }
        energy.SetDamagedEquipment(damagedEquipment);

        for (int i = 0; i < lights.Length; i++)
        {
            // The energy state acts as a fraction; for example, 0.5 gives half the default
            // intensity. Mathf.Lerp clamps values outside 0 to 1.
            lights[i].intensity = Mathf.Lerp(0, defaultLightIntensities[i], energy.getState());
        }

        // Tab toggles the HUD animation, and opening it refreshes the bars at once.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (hudActive)
            {
                SoundManager.Instance.PlaySingle(closeSfx);
                hud.SetTrigger("exit");
            }
            else
            {
                SoundManager.Instance.PlaySingle(openSfx);
                hud.SetTrigger("enter");
                UpdateHud();
            }
            hudActive = !hudActive;
        }

        // The HUD is refreshed every active frame, whether or not it is shown.
        UpdateHud();
    }

    private void UpdateHud()
    {
        // States are scaled by 100 for the bars; for example, 0.42 becomes 42.
        oxygenBars.setState(oxygen.getState() * 100);
        energyBars.setState(energy.getState() * 100);

        oxygenEffect();

        reactorBars.SetBarsActive(LevelManager.Instance.CurrentLives);

        // Lives outside 0 to 2 leave the reactor colour unchanged.
        switch (LevelManager.Instance.CurrentLives)
        {
            case 0:
                reactorBars.SetRedState();
                break;

            case 1:
                reactorBars.SetYellowState();
                break;

            case 2:
                reactorBars.SetGreenState();
                break;
        }
    }

    private void oxygenEffect()
    {
        var oxy = oxygen.getState();

        // Between 0.35 and 0.85 the vignette grows as oxygen falls; for example, 0.6 gives 0.5 +
        // (0.5 − 0.25) × 0.4 = 0.6. Below 0.35 the black overlay fades in with alpha (0.35 − oxy)
        // × 2, which is 0.7 at zero, and the vignette keeps its last value. Exactly 0.35 takes the
        // final branch and clears both.
        if (oxy > 0.35f && oxy < 0.85)
        {
            vignette.intensity.Override(0.5f + (0.5f - (oxy - 0.35f)) * 0.4f);
            blackImage.color = new Color(0, 0, 0, 0);
        }
        else if (oxy < 0.35f)
        {
            blackImage.color = new Color(0, 0, 0, (0.35f - oxy) * 2);
        }
        else
        {
            vignette.intensity.Override(0.5f);
            blackImage.color = new Color(0, 0, 0, 0);
        }
    }


    [ContextMenu("Fetch Lights")]
    public void FetchLights()
    {
        // Context-menu helper that replaces the list with every Light in the scene.
        lights = GameObject.FindObjectsOfType<Light>();
    }
}
