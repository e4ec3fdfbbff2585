using UnityEngine.InputSystem;

/// <summary>
/// The wrapper Unity generates from the game's input actions: map Mouse with the action
/// MousePosition bound to the mouse position.
/// </summary>
public class MouseInput
{
    private readonly InputAction m_Mouse_MousePosition = new InputAction("MousePosition", InputActionType.Value, "<Mouse>/position");

    public MouseActions Mouse => new MouseActions(this);

    public void Enable()
    {
        m_Mouse_MousePosition.Enable();
    }

    public void Disable()
    {
        m_Mouse_MousePosition.Disable();
    }

    public struct MouseActions
    {
        private MouseInput m_Wrapper;

        public MouseActions(MouseInput wrapper) { m_Wrapper = wrapper; }

        public InputAction MousePosition => m_Wrapper.m_Mouse_MousePosition;
    }
}
