/*
 * A first-person controller on a CharacterController. Each frame, the input axes move the body
 * along its own forward and right, gravity builds up the vertical speed while airborne, and mouse
 * movement turns the body and tilts the camera. The cursor is locked and hidden at start.
 */
using UnityEngine;
using UnityEngine.Rendering.VirtualTexturing;

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{
    public float walkSpeed = 6f;
    public float gravity = 10f;
    public float lookSpeed = 2f;
    public float lookXLimit = 45f;
    public Camera playerCamera;
    public float defaultHeight = 1.75f;
    

    Vector3 moveDirection = Vector3.zero;
    float rotationX = 0;
    private bool canMove = true;

    CharacterController characterController;

    void Start()
    {
        characterController = GetComponent<CharacterController>();

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);
        // The Vertical axis sets forward speed and the Horizontal axis sets sideways speed.
        float curSpeedX = canMove ? walkSpeed * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? walkSpeed * Input.GetAxis("Horizontal") : 0;
        // Vertical speed carries over between frames, so falling speeds up. Example: with gravity
        // 10, after 0.5 s airborne the downward speed is about 5 units/s.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);
        moveDirection.y = movementDirectionY;

        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }

        characterController.Move(moveDirection * Time.deltaTime);

        if (canMove)
        {
            rotationX += -Input.GetAxis("Mouse Y") * lookSpeed;
            // Example: lookXLimit 45 keeps the camera pitch between 45° up and 45° down.
            rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
            playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            // Yaw turns the body itself, so the forward and right vectors used for movement follow
            // the view.
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * lookSpeed, 0);
        }
    }
}
