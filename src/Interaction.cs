/*
 * Keeps a static reference to the last instance whose Awake ran, and nothing more.
 */
using UnityEngine;

public class Interaction : MonoBehaviour
{
    public static Interaction Instance;
    private void Awake()
    {
        Instance = this;
    }

   
}
