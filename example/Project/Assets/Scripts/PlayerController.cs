using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float speed = 5f;
    public float jumpForce = 6f;

    private Rigidbody _body;

    private void Awake()
    {
        _body = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        var move = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        transform.Translate(move * speed * Time.deltaTime);

        if (Input.GetButtonDown("Jump"))
            _body.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
    }
}
