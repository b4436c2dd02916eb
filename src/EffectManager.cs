using UnityEngine;
using UnityEngine.Rendering;

public class EffectManager : MonoBehaviour
{
    public static EffectManager Instance;
    [SerializeField]
    private Volume DeathVolume;
    [SerializeField]
    private GameObject Cam;
    private Vector3 camposition;

    private void Awake()
    {
        Instance = this;
        camposition = Cam.transform.localPosition;
    }

    public void SetDeathEffect(float value)
    {
        DeathVolume.weight = value;
    }

    public void CamShake()
    {
        Cam.LeanCancel();
        Cam.transform.localPosition = camposition;
        Cam.LeanMoveLocalY(camposition.y + 0.3f, 0.05f)
            .setLoopPingPong(2);
    }
}
