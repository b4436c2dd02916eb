using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance;
    public System.Action<float, float> OnMovement;
    public System.Action OnPressSpace, OnMouseLeft, OnPressShift, OnUnPressShift, OnPressCTRL;

    private void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        OnMovement?.Invoke(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        if (Input.GetKeyDown(KeyCode.Space)) {
            OnPressSpace?.Invoke();
        }
        if (Input.GetMouseButtonDown(0)) {
            OnMouseLeft?.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift)) {
            OnPressShift?.Invoke();
        }
        if (Input.GetKeyUp(KeyCode.LeftShift)) {
            OnUnPressShift?.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.LeftControl)) {
            OnPressCTRL?.Invoke();
        }
    }
}
