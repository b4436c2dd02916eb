using UnityEngine;

public class GlobalManager : MonoBehaviour
{
    public static GlobalManager instance;
    [SerializeField]
    private GameObject[] Waves;
    private int wave = 0;

    private void Awake()
    {
        instance = this;
    }

    public void SpawnNextWave()
    {
        if (wave < Waves.Length) {
            Waves[wave++].SetActive(true);
        }
    }
}
