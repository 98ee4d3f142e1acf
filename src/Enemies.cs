/*
 * Spawns enemies on a countdown that shortens with each kill, and reacts to kills reported by each
 * Enemy. Start sets the first color, interval and challenge counter, and starts spawning unless in
 * the tutorial; Update then adds one enemy whenever the countdown runs out. Each kill saves
 * progress outside the tutorial, updates the score, shortens the interval, may pass the challenge,
 * may switch endless colors and resumes paused tutorial waves.
 */
using UnityEngine;

public class Enemies : MonoBehaviour
{
    public Gameplay gameplay;
    public ProgressManager progress;
    public ColorSchemes colorSchemes;
    public Score score;
    public GameObject enemyInstance;
    public GameServicesManager gameServiceManager;

    public float firstDeltaTime;
    public float tutorialWaveDeltaTime;
    public float startDeltaTime;
    public float deltaTimeStep;

    public float positionXShift;
    public float positionY;
    public int spawnAttemptNumber;
    public int endlessColorSwitchEnemyNumber;

    private float deltaTime;
    private float timer;
    private bool spawning;
    private int colorIndex;
    /// <summary>
    /// Alternates between 1 and 2, so consecutive coin pickups play GetCoin1 and GetCoin2 in turn.
    /// </summary>
    private int getCoinSound = 1;

    public int enemySpawnedNumber;
    public int enemyKilledNumber;


    private void Start()
    {
        InitColor();
        InitDeltaTime();
        InitChallengeScore();

        if (!gameplay.tutorial)
            StartSpawning();
    }

    private void Update()
    {
        if (spawning)
            SpawnEnemiesPeriodically();
    }

    private void SpawnEnemiesPeriodically()
    {
        timer -= Time.deltaTime;

        // Only one enemy is added per frame, and the timer resets to the full interval instead of
        // carrying over the overshoot.
        if (timer < 0f)
        {
            AddEnemy();

            timer = deltaTime;
        }
    }

    private void AddEnemy()
    {
        GameObject o = Instantiate(enemyInstance, GetSpawnPoint(), new Quaternion());

        o.transform.parent = transform;

        Enemy enemy = o.GetComponent<Enemy>();
        enemy.SetColor(colorIndex);

        // The coin roll gets the spawn's 1-based number, so outside the tutorial the tenth spawn
        // always carries a coin.
        enemy.SetCoin(GetCoinForEnemy(enemySpawnedNumber + 1));

        o.SetActive(true);

        enemySpawnedNumber++;
        // The count rises before the checks, so challenge spawning stops exactly when it reaches
        // the level's enemy number, and tutorial spawning pauses after the third and sixth enemy.
        CheckChallengeStopSpawning();

        // The color is picked after counting, so the tutorial lookup uses the number of the next
        // enemy; the first enemy keeps gameplay.colorIndex.
        SetNextColor();

        CheckLockTutorialSpawning();
    }

    public void OnEnemyKilled(bool withCoin)
    {
        enemyKilledNumber++;
        
        //PLAYER PROGRESS
        if (!gameplay.tutorial)
        {
            progress.SaveEnemyNumber(enemyKilledNumber);
            gameServiceManager.AddPixelAchievementValue();

            progress.SaveCoinsNumber(progress.coinsNumber + (withCoin ? 1 : 0));
            if (withCoin)
            {
                GameStats.OnGameplayCoinGot();

                gameServiceManager.AddCoinAchievementValue();

                DoozyUI.UIManager.SendGameEvent("UpdateCoinsNumber");
                DoozyUI.UIAnimator.PlaySound("GetCoin" + getCoinSound);
                getCoinSound = 3 - getCoinSound;
            }
        }

        ShowEndlessScoreOnFirstKill();
        UpdateScore();

        SetNextDeltaTime();

        CheckChallengePassed();

        CheckSwitchEndlessColors();

        CheckUnlockTutorialSpawning();
    }


    private void CheckChallengeStopSpawning()
    {
        if (gameplay.mode == Gameplay.Mode.challenge)
            if (enemySpawnedNumber == gameplay.enemyNumber)
                StopSpawning();
    }

    private void CheckChallengePassed()
    {
        if (gameplay.mode == Gameplay.Mode.challenge)
            if (enemyKilledNumber == gameplay.enemyNumber)
                gameplay.SetChallengePassedState();
    }

    public void StartSpawning()
    {
        timer = (gameplay.tutorial ? tutorialWaveDeltaTime : firstDeltaTime);
        spawning = true;
    }

    public void WaitMoreAfterSecondChance()
    {
        timer = startDeltaTime;
    }

    public void StopSpawning()
    {
        spawning = false;
    }

    public bool IsSpawning()
    {
        return spawning;
    }

    private void CheckLockTutorialSpawning()
    {
        if (gameplay.tutorial)
        {
            // Tutorial waves hold three enemies: spawning pauses at 3 and 6 spawned and resumes
            // when the kill count reaches the same numbers.
            if (enemySpawnedNumber == 3 || enemySpawnedNumber == 6)
                StopSpawning();
        }
    }

    private void CheckUnlockTutorialSpawning()
    {
        if (gameplay.tutorial)
        {
            if (enemyKilledNumber == 3 || enemyKilledNumber == 6)
            {
                StartSpawning();
                DoozyUI.UIManager.SendGameEvent("UpdateTutorial");
            }
        }
    }

    public void CheckFirstTutorialJump()
    {
        // Acts only while nothing spawns and no enemy is counted, which in the tutorial is the
        // state before the first wave.
        if (gameplay.tutorial)
            if (!spawning && enemySpawnedNumber == 0)
            {
                StartSpawning();
                DoozyUI.UIManager.SendGameEvent("UpdateTutorial");
            }
    }

    private void InitColor()
    {
        colorIndex = gameplay.colorIndex;
    }

    private void SetNextColor()
    {
        if (gameplay.tutorial)
        {
            // Only the first nine tutorial enemies take table colors; after that the last color
            // stays. Outside the tutorial colors cycle 1, 2, 3, 1.
            if (enemySpawnedNumber < 9)
                colorIndex = colorSchemes.GetTutorialColorIndex(enemySpawnedNumber + 1);
        }
        else
            colorIndex = (colorIndex < 3 ? colorIndex + 1 : 1);
    }

    private void CheckSwitchEndlessColors()
    {
        // Every endlessColorSwitchEnemyNumber kills, once the best challenge index exceeds 2, the
        // palette moves to another challenge. The draw excludes 1, and also 2 when the current
        // index is 1, rerolling until it differs: best 4 and current 3 gives 2 or 4.
        if (gameplay.mode == Gameplay.Mode.endless && enemyKilledNumber != 0 && enemyKilledNumber % endlessColorSwitchEnemyNumber == 0 && progress.bestChallengeIndex > 2)
        {
            int r;
            do
            {
                r = Random.Range(gameplay.challengeIndex == 1 ? 3 : 2, progress.bestChallengeIndex + 1);
            }
            while (r == gameplay.challengeIndex);

            gameplay.challengeIndex = r;

            DoozyUI.UIManager.SendGameEvent("UpdateColor");
        }
    }

    private void InitDeltaTime()
    {
        timer = firstDeltaTime;

        deltaTime = startDeltaTime;
    }

    private void SetNextDeltaTime()
    {
        // The step is also the floor: from 2 with step 0.25, seven kills reach 0.25 and later
        // kills keep it there.
        deltaTime -= deltaTimeStep;
        deltaTime = Mathf.Max(deltaTime, deltaTimeStep);
    }

    private void InitChallengeScore()
    {
        if (gameplay.mode == Gameplay.Mode.challenge && !gameplay.tutorial)
            score.UpdateScore(gameplay.enemyNumber, false, false, false);
    }

    private void ShowEndlessScoreOnFirstKill()
    {
        if (gameplay.mode == Gameplay.Mode.endless && enemyKilledNumber == 1)
        {
            score.UpdateScore(enemyKilledNumber, false, false, false);
            score.ShowScore();
        }
    }

    private void UpdateScore()
    {
        if (gameplay.tutorial)
            return;

        // Every tenth kill is accented, except at the end of a challenge. Challenge mode shows the
        // remaining count, endless mode the kill total, and the first endless kill turns all three
        // flags off.
        bool accentModulo = (enemyKilledNumber % 10 == 0);

        if (gameplay.mode == Gameplay.Mode.challenge)
        {
            bool challengeStartTo0 = (enemyKilledNumber == 0);
            int value = gameplay.enemyNumber - enemyKilledNumber;
            bool challengeEndTo0 = (value == 0);
            score.UpdateScore(value, accentModulo && !challengeStartTo0 && !challengeEndTo0, !challengeStartTo0, !challengeStartTo0);
        }

        if (gameplay.mode == Gameplay.Mode.endless)
        {
            bool endlessStart = (enemyKilledNumber == 1);
            score.UpdateScore(enemyKilledNumber, accentModulo && !endlessStart, !endlessStart, !endlessStart);
        }

        // The sound check uses gameplay.enemyNumber in every mode, so a kill count equal to it
        // plays no accent.
        if (accentModulo && enemyKilledNumber != 0 && gameplay.enemyNumber - enemyKilledNumber != 0)
            DoozyUI.UIAnimator.PlaySound("ScoreAccent");
    }

    private bool GetCoinForEnemy(int spawnIndex)
    {
        if (gameplay.tutorial)
            return false;

        // A spawn also gets a coin whenever the current challenge index equals the max index in
        // progress; otherwise the chance grows with the spawn number, 1/400 for the first and 0.1
        // for the 40th.
        if (spawnIndex == 10)
            return true;

        if (gameplay.challengeIndex == progress.maxChallengeIndex)
            return true;

        float chance = spawnIndex / 400f;
        return Random.value <= chance;
    }

    /// <summary>
    /// Tries up to spawnAttemptNumber random x positions on the spawn row and checks a 1×1 box
    /// against enemy colliders. The first empty box wins; otherwise the candidate with the least
    /// summed overlap is kept. With zero attempts the origin is returned.
    /// </summary>
    private Vector2 GetSpawnPoint()
    {
        Vector2 center = new Vector2(0f, positionY);
        Vector2 leftBottom = new Vector2(0f, center.y - 0.5f);
        Vector2 rightTop = new Vector2(0f, center.y + 0.5f);

        int overlapsNumber = 2;
        Collider2D[] overlaps = new Collider2D[overlapsNumber];
        float minCollisionOverlapping = float.MaxValue;
        Vector2 optimumPoint = Vector2.zero;
        int layerMask = LayerMask.GetMask("Enemy");

        //SPAWN ATTEMPTS WITH OVERLAP CHECKS
        for (int i = 0; i < spawnAttemptNumber; i++)
        {
            //random point
            if (enemySpawnedNumber == 0)
            {
                float direction = (Random.value < 0.5f ? -1f : 1f);
                // The first enemy's x is drawn between ±1 and ±positionXShift on a randomly chosen
                // side.
                center.x = Random.Range(direction, direction * positionXShift);
            }
            else
                center.x = Random.Range(-positionXShift, positionXShift);

            //overlap points
            leftBottom.x = center.x - 0.5f;
            rightTop.x = center.x + 0.5f;

            //overlap area check
            int overlapingNumber = Physics2D.OverlapAreaNonAlloc(leftBottom, rightTop, overlaps, layerMask);
            if (overlapingNumber > 0)
            {
                //collisions found --> type zero overlapping or count a best possible
                float overlapping = 0f;

                for (int j = 0; j < overlapingNumber; j++)
                {
                    Vector2 possibleCollisionPosition = overlaps[j].transform.position;
                    Vector2 distance = new Vector2(Mathf.Abs(center.x - possibleCollisionPosition.x), Mathf.Abs(center.y - possibleCollisionPosition.y));
                    // Overlap treats each found enemy as a unit square at its position: centers
                    // 0.4 apart in x and 0 in y overlap by 0.6 × 1 = 0.6.
                    Vector2 areaOverlap = new Vector2(1f - distance.x, 1f - distance.y);

                    if (areaOverlap.x > 0f && areaOverlap.y > 0f)
                    {
                        float collisionOverlapping = areaOverlap.x * areaOverlap.y;
                        overlapping += collisionOverlapping;
                    }
                }

                if (overlapping < minCollisionOverlapping)
                {
                    minCollisionOverlapping = overlapping;
                    optimumPoint = center;
                }
            }
            else
            {
                optimumPoint = center;
                break;
            }
        }

        return optimumPoint;
    }
}
