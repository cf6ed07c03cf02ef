/*
 * Moves a boost pickup from where it spawned to its type's button over one second, then shakes
 * that button, adds a charge through BoostMangerScript.AddBoost and destroys itself. Nothing moves
 * until StartMovement sets the type. The target is read again every frame, so the pickup follows a
 * button that moves.
 */
using UnityEngine;

public class BoostParticleScript : MonoBehaviour
{
    [HideInInspector]
    public DuckBoostFXType BoostType;

    bool Moving;
    Vector3 Target;
    Vector3 StartPos;
    float LerpTimer;

    void Start()
    {
        // The start position is captured once, and every interpolation runs from this point.
        StartPos = transform.position;
    }

    void Update()
    {
        if (Moving)
        {
            UpdateTarget();

            // LerpTimer counts seconds since movement began and is capped at 1, so the fraction
            // equals elapsed time: after 0.25 s the pickup is a quarter of the way.
            LerpTimer += Time.deltaTime;

            if (LerpTimer > 1f)
            {
                LerpTimer = 1f;
            }
            transform.position = Vector3.Lerp(StartPos, Target, LerpTimer);

            // The exact comparison holds because the timer was set to exactly 1 above.
            if (LerpTimer == 1)
            {
                switch (BoostType)
                {
                    case DuckBoostFXType.ChainLightning:
                        HuntController.m.ChainLightningGUIShakeScript.Shake();
                        break;

                    case DuckBoostFXType.Explosion:
                        HuntController.m.ExplosionGUIShakeScript.Shake();
                        break;

                    case DuckBoostFXType.FreezeTime:
                        HuntController.m.FreezeTimeGUIShakeScript.Shake();
                        break;

                    case DuckBoostFXType.IceShot:
                        HuntController.m.IceShotGUIShakeScript.Shake();
                        break;
                }

                Moving = false;
                BoostMangerScript.m.AddBoost(BoostType);
                Destroy(gameObject);
            }
        }
    }

    public void StartMovement(DuckBoostFXType passed)
    {
        BoostType = passed;
        Moving = true;
    }

    /// <summary>
    /// Only four types have targets. For any other type, Target keeps its last value, which is the
    /// zero vector if it was never set.
    /// </summary>
    void UpdateTarget()
    {
        switch (BoostType)
        {
            case DuckBoostFXType.ChainLightning:
                Target = HuntController.m.ChainLightningBoostTrans.position;
                break;

            case DuckBoostFXType.Explosion:
                Target = HuntController.m.ExplosionBoostTrans.position;
                break;

            case DuckBoostFXType.FreezeTime:
                Target = HuntController.m.FreezeTimeBoostTrans.position;
                break;

            case DuckBoostFXType.IceShot:
                Target = HuntController.m.IceShotBoostTrans.position;
                break;
        }
    }
}
