/*
 * Drives one floating enemy: an upward force at its top point outweighs gravity, collisions push
 * it off the side walls and off other enemies, and touching the top wall triggers the lose path. A
 * player kill passes through the kill stages across FixedUpdate and Update before the shrink and
 * destruction. On game over, or during second chance once above y = 0, the enemy shrinks away
 * instead and is taken off the spawned count.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Enemy : MonoBehaviour
{
    public Gameplay gameplay;
    public Enemies enemies;
    public Transform objectTransform;
    public SpriteRenderer sprite;
    public SpriteRenderer glowSprite;
    public Colorizer colorizer;
    public Rigidbody2D body;
    public BoxCollider2D collider;
    public VectorGridForce killGridForce, loseGridForce;

    public float liftAcceleration;
    public float antiStackAcceleration;
    public float borderKickVelocity;
    public float horVelocityLimit;
    public float upVelocityLimit;
    public float waterVelocityLimit;
    public float deadVelocityLimit;
    public float growTime;
    public float rotationLimit;
    public float killAnimationTime;
    public float minHideAnimationTime;
    public float maxHideAnimationTime;
    public float hideAnimationTime;

    public GameObject coinObject;

    public bool coin;

    private Vector2 liftForce;
    private Vector2 antiStackForce;
    private Vector2 borderKickImpulse;
    private Vector2 topPoint;
    private float waterLevel;
    private float freezeRotationLevel;
    /// <summary>
    /// Kill stages: 0 alive, 2 contact reported, 1 after the next physics step, -1 once the kill
    /// has started; only 0 accepts a contact, so each enemy dies once.
    /// </summary>
    private int kill;
    private bool dead;
    private bool hiding;

    public int color { get; private set; }

    private void Start()
    {
        InitParametres();

        StartGrowing();
    }

    private void FixedUpdate()
    {
        if (gameplay.state != Gameplay.State.play)
            return;

        ApplyLiftForce();
        LimitRotation();

        // Stepping from 2 to 1 here delays the kill to the physics step after the contact, and
        // Update then starts it only while playing.
        if (kill == 2)
            kill = 1;
    }

    private void Update()
    {
        // These three run in every state, so hiding and the speed limits still apply after play
        // ends.
        CheckSecondChanceOrGameOverHide();
        ManageFreezeRotation();
        LimitVelocity();

        if (gameplay.state != Gameplay.State.play)
            return;

        if (kill == 1)
        {
            kill = -1;
            dead = true;
            StartKillAnimation();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) { OnCollision(collision); }
    private void OnCollisionStay2D(Collision2D collision) { OnCollision(collision); }
    private void OnCollision(Collision2D collision)
    {
        if (gameplay.state != Gameplay.State.play)
            return;

        GameObject go = collision.gameObject;
        switch (go.tag)
        {
            case "Border":
                int worldSide = 0;
                if (go.name == "RightBorder")
                    worldSide = 1;
                if (go.name == "LeftBorder")
                    worldSide = -1;
                if (worldSide != 0)
                    body.AddForceAtPosition(-worldSide * borderKickImpulse, objectTransform.TransformPoint(topPoint), ForceMode2D.Impulse);
                if (go.name == "TopBorder")
                    OnTopBorderCollision();
                break;
            case "Enemy":
                Rigidbody2D engagedRB = go.GetComponent<Rigidbody2D>();
                int bodySide = 1;
                // Each touching pair is pushed apart horizontally at their top points, repeated
                // every physics step they stay in contact.
                if (body.position.x < engagedRB.position.x)
                    bodySide = -1;
                body.AddForceAtPosition(bodySide * antiStackForce, objectTransform.TransformPoint(topPoint));
                engagedRB.AddForceAtPosition(-bodySide * antiStackForce, go.transform.TransformPoint(topPoint));
                break;
        }
    }

    public void SetColor(int colorIndex)
    {
        color = colorIndex;
        colorizer.ChangeColorAndIndex(colorIndex, false);
    }

    public void UpdateColor()
    {
        colorizer.ChangeColorAndIndex(color, true);
    }

    public void SetCoin(bool coinValue)
    {
        coin = coinValue;
    }

    private void InitParametres()
    {
        // Gravity's magnitude is added, so with gravity scale 1 the net upward acceleration is
        // liftAcceleration: mass × (2 + 9.81) for liftAcceleration 2.
        liftForce = body.mass * (liftAcceleration + Physics2D.gravity.magnitude) * Vector2.up;
        antiStackForce = body.mass * antiStackAcceleration * Vector2.right;
        borderKickImpulse = body.mass * borderKickVelocity * Vector2.right;

        float colliderVertOffset = collider.size.y / 2f;
        // Measured from the body position, the water speed limit holds until the body is half a
        // collider height above the water line, and rotation unfreezes once it rises past half a
        // height below it.
        waterLevel = gameplay.waterLevel + colliderVertOffset;
        freezeRotationLevel = gameplay.waterLevel - colliderVertOffset;
        topPoint = new Vector2(0f, colliderVertOffset);

        coinObject.SetActive(coin);
    }

    private void StartGrowing()
    {
        objectTransform.localScale = Vector3.zero;

        objectTransform.DOScale(Vector3.one, growTime)
           .SetEase(Ease.OutBack);
    }

    private void ApplyLiftForce()
    {
        Vector2 positionRelativeBody = objectTransform.TransformPoint(topPoint);
        body.AddForceAtPosition(liftForce, positionRelativeBody);
    }

    private void LimitRotation()
    {
        if (!body.freezeRotation)
        {
            float oldRotation = body.rotation;
            float newRotation = Mathf.Clamp(oldRotation, -rotationLimit, rotationLimit);

            if (oldRotation != newRotation)
                body.MoveRotation(newRotation);
        }
    }

    private void ManageFreezeRotation()
    {
        // Rotation is only ever unfrozen here, never frozen again.
        if (body.freezeRotation)
        {
            if (body.position.y > freezeRotationLevel)
                body.freezeRotation = false;
        }
    }

    private void LimitVelocity()
    {
        Vector2 velocity = body.velocity;
        velocity.x = Mathf.Clamp(velocity.x, -horVelocityLimit, horVelocityLimit);
        // Upward speed is always capped; downward speed is capped only in water or once dead, and
        // the tighter cap wins when both apply.
        velocity.y = Mathf.Min(velocity.y, upVelocityLimit);
        if (body.position.y < waterLevel)
            velocity.y = Mathf.Max(velocity.y, -waterVelocityLimit);
        if (dead)
            velocity.y = Mathf.Max(velocity.y, -deadVelocityLimit);
        body.velocity = velocity;
    }

    public void OnPlayerKillContact()
    {
        if (kill == 0)
            kill = 2;
    }

    public void ZeroUpVelocity()
    {
        body.velocity = new Vector2(body.velocity.x, Mathf.Min(body.velocity.y, 0f));
    }

    public void StartKillAnimation()
    {
        // The kill is reported before the animation starts, and the layer switches to DeadEnemy
        // 0.1 s later.
        enemies.OnEnemyKilled(coin);

        killGridForce.enabled = true;

        objectTransform.DOScale(Vector3.zero, killAnimationTime)
           .OnComplete(OnKillAnimationFinished);

        Invoke("OnPlayerContactFinished", 0.1f);
    }

    private void OnPlayerContactFinished()
    {
        gameObject.layer = LayerMask.NameToLayer("DeadEnemy");
    }

    private void OnKillAnimationFinished()
    {
        killGridForce.enabled = false;
        objectTransform.Translate(Vector3.up * 20f);
        body.isKinematic = true;
        sprite.DOKill(false);
        Invoke("FinalDestroy", 0.1f);
    }

    private void FinalDestroy()
    {
        Destroy(gameObject);
    }

    private void CheckSecondChanceOrGameOverHide()
    {
        if (!dead && !hiding)
            if (gameplay.state == Gameplay.State.gameOver || (gameplay.state == Gameplay.State.secondChance && body.position.y > 0f))
                HideEnemy();
    }

    private void HideEnemy()
    {
        // Removing the enemy from the spawned count lets later spawns reach the challenge stop
        // count again.
        enemies.enemySpawnedNumber--;

        body.isKinematic = true;
        body.velocity = Vector2.zero;
        hiding = true;

        // A random delay per enemy staggers the shrinking.
        Invoke("HideAnimation", Random.Range(minHideAnimationTime, maxHideAnimationTime));
    }


    private void HideAnimation()
    {
        objectTransform.DOScale(Vector3.zero, hideAnimationTime)
           .OnComplete(OnHideAnimationFinished);

        collider.isTrigger = true;
    }

    private void OnHideAnimationFinished()
    {
        objectTransform.Translate(Vector3.up * 20f);
        Invoke("FinalDestroy", 0.1f);
    }

    private void OnTopBorderCollision()
    {
        if (gameplay.state == Gameplay.State.play)
        {
            LoseBoom();

            gameplay.SetSecondChanceOrGameOverState();
        }
    }

    private void LoseBoom()
    {
        loseGridForce.enabled = true;

        Invoke("DisableLoseGridForce", 0.1f);

        //same as HideEnemy() but with overridings
        enemies.enemySpawnedNumber--;

        body.isKinematic = true;
        body.velocity = Vector2.zero;
        hiding = true;

        objectTransform.DOScale(Vector3.zero, hideAnimationTime)
            .SetEase(Ease.InBack)
           .OnComplete(OnHideAnimationFinished);


        DoozyUI.UIAnimator.PlaySound("EnemyReachTop");
    }

    private void DisableLoseGridForce()
    {
        loseGridForce.enabled = false;
    }
}
