/*
 * Handles taps on the ball. A click that lands on its collider clears its velocity, pushes it away
 * from the tap point, spins it and raises onBallDown. The first floor contact after a tap raises
 * onBallDrop. Each frame, a separate collider is also moved to lead the ball according to its
 * velocity.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Ball : MonoBehaviour {

    [SerializeField]
    private CircleCollider2D _collider2D;

    [SerializeField]
    private Rigidbody2D _rigidbody2D;

    [SerializeField]
    private float verticalForceScalar;

    [SerializeField]
    private float horizontalForceScalar;

    [SerializeField]
    private Vector3 verticalAnchor;

    [SerializeField]
    private Vector3 horizontalAnchor;

    [SerializeField]
    private TMP_Text scoreText;

    [SerializeField]
    private UnityEvent onBallDown;

    [SerializeField]
    private UnityEvent onBallDrop;

    [System.Serializable]
    public class Collision2DEvent : UnityEvent<Collision2D> { }
    [SerializeField]
    private Collision2DEvent onTextHit;

    [SerializeField]
    private Transform ballColliderTransform;

    [SerializeField]
    private Rigidbody2D ballRigidbody2D;

    [SerializeField]
    private float offset;

    [SerializeField]
    private Transform leftWallCollider;

    [SerializeField]
    private Transform rightWallCollier;

    private bool grounded;

    public bool Interactable = true;

    void Start() {
        // Viewport x 0 and 1 at half height, 10 units in front of the camera, puts the walls on
        // the screen's left and right edges.
        leftWallCollider.position = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, 10));
        rightWallCollier.position = Camera.main.ViewportToWorldPoint(new Vector3(1, 0.5f, 10));
    }

    private void Update() {
        if (Interactable) {
            // Velocity from -20 to 20 maps to Lerp t 0 to 1, and values outside are clamped. For
            // example, vx 10 gives t 0.75 and offsetX offset/4, while vy -20 gives offsetY
            // +offset, so the collider sits above a falling ball.
            var offsetX = Mathf.Lerp(-offset / 2.0f, offset / 2.0f, (ballRigidbody2D.velocity.x + 20.0f) / 40.0f);
            var offsetY = Mathf.Lerp(offset, -offset, (ballRigidbody2D.velocity.y + 20.0f) / 40.0f);
            ballColliderTransform.position = transform.position + new Vector3(offsetX, offsetY, 0);

            if (Input.GetMouseButtonDown(0) && _collider2D.OverlapPoint(GetMouseWorldPoint())) {
                grounded = false;
                onBallDown.Invoke();
                _rigidbody2D.velocity = Vector2.zero;
                _rigidbody2D.angularVelocity = _rigidbody2D.angularVelocity / 1.5f;
                // Points from the tap toward the ball plus verticalAnchor, so the ball is pushed
                // away from where it was touched.
                var verticalForceDeltaVector = (transform.position + verticalAnchor - GetMouseWorldPoint()).normalized * verticalForceScalar;
                _rigidbody2D.AddForce(verticalForceDeltaVector);
                // A tap right of the anchor gives a negative x, which is negated here into a
                // positive spin.
                _rigidbody2D.angularVelocity = -(transform.position + verticalAnchor - GetMouseWorldPoint()).normalized.x * horizontalForceScalar;
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D coll) {

        if (coll.contacts.Length > 0 && coll.gameObject.tag == "Title") {
            onTextHit.Invoke(coll);
        }

        // grounded is cleared by every tap, so this fires once per tap and not on each further
        // floor bounce.
        if (coll.gameObject.name.Contains("Floor") && !grounded) {
            grounded = true;
            onBallDrop.Invoke();
        }
    }

    private Vector3 GetMouseWorldPoint() {
        var mousePosition = Input.mousePosition;
        // Depth 10 matches the plane used for the walls in Start.
        mousePosition = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, 10));
        return mousePosition;
    }

}
