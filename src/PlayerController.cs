/*
 * Drives a 2D player from raw input each frame, but only in the normal state. There it runs a
 * ground check, a held-jump gravity switch, horizontal movement, a restart key and the dash
 * trigger. Dash runs as a coroutine that sets the dashing state, which stops Update's movement
 * until the dash ends. Collisions during a dash replace the velocity, and touching a Spike trigger
 * reloads the current scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private float movementSpeed;
    [SerializeField] private float jumpPower;
    [SerializeField] private float gravity;
    [SerializeField] private float jumpGravity;
    [SerializeField] private float dashSpeed;
    [SerializeField] private float dashTime;
    [SerializeField] private float dashDelay;
    [SerializeField] private int dashes;
    [SerializeField] private int maxDashes;
    private Rigidbody2D rb;
    private Animator animator;
    [SerializeField] private State state;
    [SerializeField] private bool grounded;
    [SerializeField] private bool jumping;
    private void Start()
    {
        if (!TryGetComponent(out rb))
            Debug.LogError("Missing Rigidbody2D!");
        if (!TryGetComponent(out animator))
            Debug.LogError("Missing Animator!");
    }
    private void Update()
    {
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");
        
        if (state == State.normal)
        {
            float yVelocity = rb.velocity.y;
            RaycastHit2D[] hits = new RaycastHit2D[1];
            // Casts the collider 0.015 units down and keeps only the first hit.
            rb.Cast(Vector2.down, hits, 0.015f);
            grounded = false;
            // Standing on a Solid-tagged object refills dashes, but not while a jump is still
            // rising.
            if (!jumping && hits[0] && hits[0].transform.TryGetComponent(out Tag tag) && tag.tags.Contains(Tag.Tags.Solid))
            {
                grounded = true;
                dashes = maxDashes;
                animator.SetBool("HasDashed", false);
            }
            // Holding Space while moving up keeps jumpGravity; releasing Space or starting to fall
            // ends the jump and restores normal gravity, which gives a variable jump height.
            if (jumping && Input.GetKey(KeyCode.Space) && rb.velocity.y > 0)
            {
                rb.gravityScale = jumpGravity;
            }
            else
            {
                rb.gravityScale = gravity;
                jumping = false;
            }
            if (Input.GetKeyDown(KeyCode.Space) && grounded)
            {
                yVelocity = jumpPower;
                jumping = true;
                grounded = false;
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                Timer.instance.time = 0;
                Timer.instance.active = true;
                SceneManager.LoadScene(0);
            }
            // Only the sign of the input is used, so any nonzero axis value gives full
            // movementSpeed.
            float xVelocity = x != 0 ? Mathf.Sign(x) * movementSpeed : 0;
            rb.velocity = new Vector2(xVelocity, yVelocity);
            if (Input.GetKeyDown(KeyCode.LeftShift) && dashes > 0)
            {
                // With no directional input the normalized vector is zero, so the dash applies
                // zero velocity for its whole length.
                StartCoroutine(Dash(new Vector2(x, y).normalized));
                dashes--;
            }
            // Faces left only while moving left; standing still faces right.
            transform.localScale = new Vector3((xVelocity >= 0 || state == State.dashing ? 1 : -1), 1, 1);
            animator.SetFloat("Speed", Mathf.Abs(xVelocity));
        }
    }
    /// <summary>
    /// Maps the direction to eight steps counterclockwise from up-right: up-right 0, up 1, up-left
    /// 2, left 3, down-left 4, down 5, down-right 6, right 7. Dividing by 8 gives the animator a
    /// value from 0 to 0.875, e.g. down-left gives 0.5. Gravity and velocity are zeroed, and the
    /// body holds still for dashDelay. It then moves at dashSpeed for dashTime, and vertical speed
    /// is halved on exit.
    /// </summary>
    private IEnumerator Dash(Vector2 direction)
    {
        float dashOffset = 0;
        float x = direction.x;
        float y = direction.y;
        if (x > 0)
        {
            if (y > 0)
            {
                dashOffset = 0;
            }
            else if (y < 0)
            {
                dashOffset = 6;
            }
            else if (y == 0)
            {
                dashOffset = 7;
            }
        }
        else if (x < 0)
        {
            if (y > 0)
            {
                dashOffset = 2;
            }
            else if (y < 0)
            {
                dashOffset = 4;
            }
            else if (y == 0)
            {
                dashOffset = 3;
            }
        }
        else
        {
            if (y > 0)
            {
                dashOffset = 1;
            }
            else if (y < 0)
            {
                dashOffset = 5;
            }
        }
        state = State.dashing;
        grounded = false;
        rb.gravityScale = 0;
        rb.velocity = Vector2.zero;
        animator.SetFloat("DashOffset", dashOffset / 8);
        animator.SetBool("Dashing", true);
        animator.SetBool("HasDashed", true);
        yield return new WaitForSeconds(dashDelay);
        rb.velocity = dashSpeed * direction;
        yield return new WaitForSeconds(dashTime);
        state = State.normal;
        rb.gravityScale = gravity;
        rb.velocity = new Vector2(rb.velocity.x, rb.velocity.y / 2);
        animator.SetBool("Dashing", false);
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (state == State.dashing)
        {
            // During a dash, the velocity is replaced by the negated relative collision velocity.
            rb.velocity = -collision.relativeVelocity;
            Debug.Log(-collision.relativeVelocity + " Enter");
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (state == State.dashing)
        {
            // Each contact step scales that velocity by 0.9.
            rb.velocity = -collision.relativeVelocity * 0.9f;
            Debug.Log(-collision.relativeVelocity + " Stay");
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.TryGetComponent(out Tag tag) && tag.tags.Contains(Tag.Tags.Spike))
        {
            // Reloads by build index; the Timer keeps running and its time is not reset.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
    private enum State
    {
        normal,
        climbing,
        dashing
    }
}
