/*
 * Moves the player ball automatically left or right and bounces it off floors, walls and enemies.
 * When it lands on an enemy of the same color, the enemy is killed; otherwise the player takes the
 * enemy's color. Collision callbacks only arm the counters moveRight, moveLeft and jump with 2 or
 * -2. FixedUpdate steps these to 1 or -1, and Update applies the change and resets them to 0, so a
 * contact takes effect once and repeated stay contacts cannot re-arm it in the meantime. Update
 * also sets the horizontal speed, caps falling, applies water physics and tilts the sprite toward
 * the velocity, all only in the play and secondChance states.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Player : MonoBehaviour
{
    public Gameplay gameplay;
    public Enemies enemies;

    public Characters characters;
    public GameServicesManager gameServiceManager;

    public Transform objectTransform;
    public Transform spriteTransform;
    public SpriteRenderer sprite;
    public SpriteRenderer glowSprite;
    public Colorizer colorizer;

    public Rigidbody2D body;
    public CircleCollider2D collider;

    public Vector3 challengeStartPosition;
    public Vector3 endlessStartPosition;

    public Vector3 challengeStartScale;
    public float challengeStartScaleTime;

    public float maxMoveVelocity;
    public float moveAccelerationTime;

    public float jumpVelocity;

    public float waterJumpVelocity;

    public float maxFallVelocity;
    public float waterFallVelocity;

    public float rotationVelocityUp;
    public float rotationVelocityDown;

    public float topRotationAngle;
    public float bottomRotationAngle;

    public float topContactAngle;
    public float bottomContactAngle;

    public float killScaleTime;

    /// <summary>
    /// False until the body first moves upward; until then horizontal speed stays at 0 and the jump
    /// triggers stay off.
    /// </summary>
    private bool initialFallFinished;

    private int moveDirection = 1;

    public int color;

    float moveVelocity;
    float moveVelocityStep;

    int moveRight;
    int moveLeft;

    int jump; // 1 - simple jump, -1 - water jump, 2 - jump ticker
    bool jumpClick;

    /// <summary>
    /// Sine bounds for the sprite tilt, derived from the angle fields in InitParametres; for
    /// example, a top angle of 30 gives 0.5.
    /// </summary>
    float maxRotationSin;
    float minRotationSin;

    float rotationStepUp;
    float rotationStepDown;

    /// <summary>
    /// Set after a stomp on an enemy and cleared at the top of the next rise, so OnCollisionStay2D
    /// cannot kill or recolor again during the same landing.
    /// </summary>
    bool actionsDisabled;
    bool movingUp;

    private float waterLevel;
    private bool waterFlag;

    private bool sameJumpSoundAvailable;

    private enum ContactDirection { top, bottom, right, left }

    private int jumpSound = 1;
    private int enemyKilledSound = 1;
    private int changeColorSound = 1;


    private void Start()
    {
        // Runs first because it reads gameplay.waterLevel and the collider, and the update methods
        // use the steps it computes.
        InitParametres();
        InitCharacter();
        InitState();
        InitColor();
    }

    private void FixedUpdate()
    {
        if (gameplay.state != Gameplay.State.play && gameplay.state != Gameplay.State.secondChance)
        {
            return;
        }
        UpdateMovementTickers();
    }
    private void Update()
    {
        if (gameplay.state != Gameplay.State.play && gameplay.state != Gameplay.State.secondChance)
        {
            return;
        }
        UpdateInitialFall();
        UpdateMovementChangers();
        UpdateActionsDisabler();
        // Horizontal velocity is fully overwritten each frame; vertical velocity only has its fall
        // clamped to -maxFallVelocity.
        body.velocity = new Vector2(moveDirection * moveVelocity, Mathf.Max(body.velocity.y, -maxFallVelocity));

        // A button jump replaces the water handling for that frame.
        if (jumpClick)
        {
            jumpClick = false;
            body.velocity = new Vector2(body.velocity.x, jumpVelocity);
            PlayJumpSound();
        }
        else
        {
            UpdateWaterVelocity();
        }
        RotateSprite();


    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        OnCollision(collision);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        OnCollision(collision);
    }

    private void OnCollision(Collision2D collision)
    {
        if (gameplay.state != Gameplay.State.play && gameplay.state != Gameplay.State.secondChance)
        {
            return;
        }
        GameObject collidedObject = collision.gameObject;
        string collisionTag = collidedObject.tag;
        ContactDirection collisionDirection = GetContactDirection(collision);

        // A contact on the right side arms a turn to the left, and the turn sound plays only if
        // the player was heading right. Random.Range with ints excludes 4, so the sound variant is
        // 1 to 3.
        if (collisionDirection == ContactDirection.right && moveLeft == 0)
        {
            moveLeft = 2;
            if (moveDirection == 1)
            {
                DoozyUI.UIAnimator.PlaySound("PlayerTurn" + UnityEngine.Random.Range(1, 4));
            }
        }
        if (collisionDirection == ContactDirection.left && moveRight == 0)
        {
            moveRight = 2;
            if (moveDirection == -1)
            {
                DoozyUI.UIAnimator.PlaySound("PlayerTurn" + UnityEngine.Random.Range(1, 4));
            }
        }

        if (collisionTag == "Enemy")
        {
            Enemy collidedEnemy = collidedObject.GetComponent<Enemy>();

            if (gameplay.state == Gameplay.State.play)
            {

                collidedEnemy.ZeroUpVelocity();

                // A stomp needs a bottom contact and no stomp since the last apex.
                if (collisionDirection == ContactDirection.bottom && !actionsDisabled)
                {
                    if (color == collidedEnemy.color)
                    {
                        collidedEnemy.OnPlayerKillContact();
                        DoozyUI.UIAnimator.PlaySound("EnemyKilled" + enemyKilledSound);
                        // 3 minus n alternates between variants 1 and 2.
                        enemyKilledSound = 3 - enemyKilledSound;
                    }
                    else
                    {
                        OnContactColor(collidedEnemy.color);
                        DoozyUI.UIAnimator.PlaySound("PlayerChangeColor" + changeColorSound);
                        changeColorSound = 3 - changeColorSound;
                    }
                    // Both outcomes bounce the player, unless another jump is already pending.
                    if (jump == 0)
                    {
                        jump = 2;
                    }
                    actionsDisabled = true;
                }
            }
            // During secondChance, enemies only act as platforms.
            if (gameplay.state == Gameplay.State.secondChance)
            {
                if (collisionDirection == ContactDirection.bottom && jump == 0)
                {
                    jump = 2;
                }
            }

        }

        // Landing on anything not tagged Enemy arms the waterJumpVelocity bounce.
        if (collisionDirection == ContactDirection.bottom && collisionTag != "Enemy" && jump == 0)
        {
            jump = -2;
        }
    }

    void InitParametres()
    {
        maxRotationSin = Mathf.Sin(topRotationAngle * Mathf.Deg2Rad);
        minRotationSin = Mathf.Sin(bottomRotationAngle * Mathf.Deg2Rad);

        // Steps are computed once from Time.deltaTime at Start and then added per Update. Example:
        // maxMoveVelocity 6, moveAccelerationTime 0.5 and deltaTime 0.02 give a speed step of
        // 0.24.
        rotationStepUp = rotationVelocityUp * Time.deltaTime;
        rotationStepDown = rotationVelocityDown * Time.deltaTime;

        moveVelocityStep = maxMoveVelocity / moveAccelerationTime * Time.deltaTime;

        // Body position is the circle's centre, so adding the radius puts the threshold where the
        // circle's lower edge meets gameplay.waterLevel, ignoring scale.
        waterLevel = gameplay.waterLevel + collider.radius;


    }

    void InitCharacter()
    {
        characters.InitCharacter();

    }

    void InitState()
    {
        // A restart uses the endless start even in challenge mode.
        if (gameplay.mode == Gameplay.Mode.endless || gameplay.restartedGameplay)
        {
            InitEndlessState();
        }
        else if (gameplay.mode == Gameplay.Mode.challenge)
        {
            InitChallengeState();
        }
    }

    void InitChallengeState()
    {
        objectTransform.position = challengeStartPosition;
        objectTransform.localScale = challengeStartScale;
        objectTransform.DOScale(Vector3.one, challengeStartScaleTime);
        body.isKinematic = false;
    }

    void InitEndlessState()
    {
        objectTransform.position = endlessStartPosition;
        body.isKinematic = false;
    }

    public void UpdateColor()
    {
        colorizer.ChangeColorAndIndex(color, true);
    }

    void InitColor()
    {
        color = gameplay.colorIndex;
        colorizer.ChangeColorAndIndex(color, false);

    }

    /// <summary>
    /// The first upward velocity, from a bounce, starts acceleration. Speed then grows by
    /// moveVelocityStep per frame and is clamped to maxMoveVelocity, after which the equality check
    /// stops further work.
    /// </summary>
    void UpdateInitialFall()
    {
        if (!initialFallFinished)
        {
            if (body.velocity.y > 0)
            {
                initialFallFinished = true;
                gameplay.SetActivePlayerJump(true);
            }
        }
        else if (moveVelocity != maxMoveVelocity)
        {
            if (moveVelocity < maxMoveVelocity)
            {
                moveVelocity += moveVelocityStep;
            }

            if (moveVelocity > maxMoveVelocity)
            {
                moveVelocity = maxMoveVelocity;
            }
        }
    }

    void UpdateMovementTickers()
    {
        // Runs from FixedUpdate, turning the armed values 2 and -2 into 1 and -1 for Update to
        // apply.
        if (moveRight == 2) { moveRight = 1; }
        if (moveLeft == 2) { moveLeft = 1; }
        if (jump == 2) { jump = 1; }
        if (jump == -2) { jump = -1; }

    }

    void UpdateMovementChangers()
    {
        // Applies each ready value and resets it to 0, which lets OnCollision arm it again.
        if (moveRight == 1)
        {
            moveDirection = 1;
            moveRight = 0;
        }
        if (moveLeft == 1)
        {
            moveDirection = -1;
            moveLeft = 0;
        }
        if (jump == 1)
        {
            body.velocity = new Vector2(body.velocity.x, jumpVelocity);
            jump = 0;
        }
        if (jump == -1)
        {
            body.velocity = new Vector2(body.velocity.x, waterJumpVelocity);
            jump = 0;
        }
    }

    public void OnJumpButtonClick()
    {
        jumpClick = true;
    }

    //for enemy collision
    void UpdateActionsDisabler()
    {
        // movingUp latches on a non-negative vertical speed; once the speed is zero or negative,
        // actionsDisabled clears. A body resting at zero speed sets and clears both in the same
        // call.
        if (body.velocity.y >= 0)
        {
            movingUp = true;
        }
        if (movingUp)
        {
            if (body.velocity.y <= 0)
            {
                movingUp = false;
                actionsDisabled = false;
            }
        }
    }

    void UpdateWaterVelocity()
    {
        // waterFlag holds last frame's result. Leaving the water while rising gives a full
        // jumpVelocity, with sound only in play. Inside the water, rising uses waterJumpVelocity
        // and anything else sinks at a constant waterFallVelocity, replacing the fall cap set
        // earlier in Update.
        bool waterCondition = body.position.y < waterLevel;
        if (waterFlag && !waterCondition)
        {
            if (body.velocity.y > 0)
            {
                body.velocity = new Vector2(body.velocity.x, jumpVelocity);
                if (gameplay.state == Gameplay.State.play)
                {
                    PlayJumpSound();
                }
            }
        }
        waterFlag = waterCondition;

        if (waterFlag)
        {
            if (body.velocity.y > 0)
            {
                body.velocity = new Vector2(body.velocity.x, waterJumpVelocity);
            }
            else
            {
                body.velocity = new Vector2(body.velocity.x, -waterFallVelocity);
            }
        }
    }

    private void OnContactColor(int contactColor)
    {
        color = contactColor;
        // Written back so gameplay.colorIndex holds the player's current color.
        gameplay.colorIndex = color;
        colorizer.ChangeColorAndIndex(color, true);

        if (!gameplay.tutorial)
        {
            // Not counted during the tutorial.
            gameServiceManager.AddChameleonAchievementValue();
        }
    }


    ContactDirection GetContactDirection(Collision2D collision)
    {
        // Uses only the first contact point, taken into local space and normalized to a direction.
        // Angles are measured from vertical: with bottomContactAngle 45, the bound is about
        // -0.707, so a point at (0.5, -0.87) counts as bottom. Anything between the top and bottom
        // zones is split by the sign of x.
        Vector2 worldContactPoint = collision.contacts[0].point;
        Vector2 localContactPoint = objectTransform.InverseTransformPoint(worldContactPoint).normalized;

        float cosFromTopContactAngle = Mathf.Cos(topContactAngle * Mathf.Deg2Rad);
        float cosFromBottomContactAngle = -Mathf.Cos(bottomContactAngle * Mathf.Deg2Rad);

        if (localContactPoint.y > cosFromTopContactAngle)
        {
            return ContactDirection.top;
        }

        if (localContactPoint.y < cosFromBottomContactAngle)
        {
            return ContactDirection.bottom;
        }

        return localContactPoint.x > 0 ? ContactDirection.right : ContactDirection.left;
    }

    void RotateSprite()
    {
        // Flips the sprite horizontally by direction, then turns it toward the velocity with x
        // forced to the movement direction and y clamped to the sine bounds. If the remaining
        // angle fits within one step, it snaps to the target. Otherwise it rotates by one step,
        // with the sign of the cross product's z choosing the turn direction. Rising and falling
        // use different step sizes.
        spriteTransform.localScale = new Vector3(moveDirection, 1, 1);

        Vector2 currentVector = moveDirection * spriteTransform.right;
        Vector2 targetVector = body.velocity.normalized;
        targetVector.x = moveDirection;
        targetVector.y = Mathf.Clamp(targetVector.y, minRotationSin, maxRotationSin);

        float rotationAngle = Vector2.Angle(currentVector, targetVector);

        float stepAngle = targetVector.y > 0 ? rotationStepUp : rotationStepDown;

        if (rotationAngle <= stepAngle)
        {
            sprite.transform.right = moveDirection * targetVector;

        }
        else
        {
            float rotationDirectionSign = Mathf.Sign((Vector3.Cross(currentVector, targetVector)).z);
            sprite.transform.Rotate(0, 0, rotationDirectionSign * stepAngle);
        }
    }

    public void Kill()
    {
        // Called by Gameplay on challenge completion and game over. A kinematic body with zero
        // velocity stops physics movement, and DOKill stops any running tween on the transform,
        // such as the start grow-in, before the shrink begins.
        if (body)
        {
            body.isKinematic = true;
            body.velocity = Vector2.zero;
        }


        objectTransform.DOKill();
        objectTransform.DOScale(Vector3.zero, killScaleTime).SetEase(Ease.InBack).OnComplete(OnKillAnimationFinished);
    }
    void OnKillAnimationFinished()
    {
        objectTransform.Translate(Vector3.up * 20);
        // FinalDestroy is invoked by name after 0.1 s, so renaming it breaks the destroy.
        Invoke("FinalDestroy", 0.1f);
    }
    void FinalDestroy()
    {
        Destroy(gameObject);
    }

    private void PlayJumpSound()
    {
        DoozyUI.UIAnimator.PlaySound("PlayerJump");
    }
}
