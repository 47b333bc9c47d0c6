/*
 * Runs a rhythm attack: it loads a random song into RhythmTool, waits until analysis is ready,
 * loads the chosen player or enemy attack's settings, and spawns arrows timed to the song's onsets
 * until the attack time runs out or the song ends. StartArrowGeneration is the entry point. It
 * starts AttackTimer and, after a one-second delay, starts GenerateArrows and any enemy phase
 * controller. GenerateArrows looks ahead by the path length so each arrow arrives at its lane
 * target on the onset frame. When it stops, it destroys the remaining arrows and clears attacking.
 */
using UnityEngine;
using System.Collections;

public class DDRGeneration : MonoBehaviour {

    public static DDRGeneration Instance;
    public RhythmTool rhythmTool;
    public GameObject arrowsParent;
    public GameObject arrowPrefab;
    public GameObject[] arrowFields;
    public Sprite[] defaultArrowSprites = new Sprite[4];
    public Sprite[] currentArrowSprites = new Sprite[4];
    Frame[] low;
    Frame[] mid;
    Frame[] high;
    bool[] directionsUsed = new bool[4];

    public bool attacking;
    public bool initialized;
    bool shouldGenerate;
    int lastFrameMadeOn;
    /// <summary>
    /// This is the number of seconds between showing the attack screen and the first arrow
    /// generation.
    /// </summary>
    static float startupDelayTime = 1f;

    public int currentAttackIndex;
    public BezierSpline[] currentArrowPaths;
    /// <summary>
    /// This is how many analysis frames an arrow spends on its path, and it is also the look-ahead
    /// used for spawning.
    /// </summary>
    public int currentArrowPathLengthInFrames;

    public float currentLowThreshold;
    public float currentMidThreshold;
    public float currentHighThreshold;
    public float currentAttackDuration;
    /// <summary>
    /// This is the base damage per arrow, which ArrowChecker scales by hit grade.
    /// </summary>
    public int currentAttacksIndividualArrowDamage;

    public BasePhaseController currentPhaseController;
    public AudioClip[] musicToPlay;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {

        // Keeps the game and the music running while the window is unfocused.
        Application.runInBackground = true;

        rhythmTool = GetComponent<RhythmTool>();
        // Random.Range with integers excludes the upper bound, so any clip in musicToPlay can be
        // picked.
        int selectArrowMusic = Random.Range(0, musicToPlay.Length);
        rhythmTool.NewSong(musicToPlay[selectArrowMusic]);
	}

    void OnReadyToPlay()
    {
        // Caches the per-band frame arrays that GenerateArrows indexes by frame, then sets
        // initialized, which StartArrowGeneration waits for.
        rhythmTool.Play();
        low = rhythmTool.Low.Frames;
        mid = rhythmTool.Mid.Frames;
        high = rhythmTool.High.Frames;
        initialized = true;
    }

    public IEnumerator StartArrowGeneration()
    {     
        // This is set before the wait, so ArrowChecker already accepts key presses while the song
        // is still loading.
        attacking = true;
        while(!initialized)
        {
            yield return new WaitForEndOfFrame();
        }
        TurnController.Instance.AttackScreen.SetActive(true);
        switch (TurnController.Instance.currentBattleState)
        {
            case BattleState.PlayerAttack:
                // The fight selection is treated as one-based, so selection 1 picks attacks[0].
                currentAttackIndex = TurnController.Instance.selectionFight - 1;
                currentArrowPathLengthInFrames = PlayerFightSequence.Instance.attacks[currentAttackIndex].lengthOfPathsInFrames;

                currentLowThreshold =  PlayerFightSequence.Instance.attacks[currentAttackIndex].attackArrowThresholds[0];
                currentMidThreshold = PlayerFightSequence.Instance.attacks[currentAttackIndex].attackArrowThresholds[1];
                currentHighThreshold = PlayerFightSequence.Instance.attacks[currentAttackIndex].attackArrowThresholds[2];
                currentAttackDuration = PlayerFightSequence.Instance.attacks[currentAttackIndex].attackDuration;
                currentAttacksIndividualArrowDamage = PlayerFightSequence.Instance.attacks[currentAttackIndex].attacksIndividualArrowDamage;
                currentArrowPaths = PlayerFightSequence.Instance.attacks[currentAttackIndex].attackArrowPaths;
                currentPhaseController = null;
                if (PlayerFightSequence.Instance.attacks[currentAttackIndex].hasUniqueArrows)
                {
                    currentArrowSprites = PlayerFightSequence.Instance.attacks[currentAttackIndex].attackArrowSprites;
                }
                else
                {
                    currentArrowSprites = defaultArrowSprites;
                }
                break;
            case BattleState.EnemyAttack:
                // Enemy attacks come from the current attack phase, and only enemy attacks bring a
                // phase controller.
                currentAttackIndex = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].GetGrabbagAttackIndex();
                currentArrowPathLengthInFrames = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].lengthOfPathsInFrames;
                
                currentLowThreshold = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackArrowThresholds[0];
                currentMidThreshold = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackArrowThresholds[1];
                currentHighThreshold = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackArrowThresholds[2];
                currentAttackDuration = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackDuration;
                currentAttacksIndividualArrowDamage = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attacksIndividualArrowDamage;
                currentArrowPaths = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackArrowPaths;
                currentPhaseController = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].phaseController;
                if (EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].hasUniqueArrows)
                {
                    currentArrowSprites = EnemyFightSequence.Instance.attackPhases[EnemyFightSequence.Instance.currentAttackPhase].attacks[currentAttackIndex].attackArrowSprites;
                }
                else
                {
                    currentArrowSprites = defaultArrowSprites;
                }
                break;
            default:
                Debug.Log("Tried to start new attack with turn state: " + TurnController.Instance.currentBattleState.ToString());
                break;
        }

        // Each lane target is placed at the end point of its path, where the arrows finish.
        for(int i = 0; i < arrowFields.Length; i++)
        {
            arrowFields[i].transform.localPosition = currentArrowPaths[i].GetPoint(1.0f);
        }
        
        shouldGenerate = true;
        // The timer covers the startup delay plus the attack duration, so arrows are generated for
        // about currentAttackDuration seconds once generation begins.
        StartCoroutine("AttackTimer", currentAttackDuration + startupDelayTime);
        yield return new WaitForSeconds(startupDelayTime);
        if(currentPhaseController != null)
        {
            currentPhaseController.StartCoroutine("StartPhaseActions");
        }
        StartCoroutine("GenerateArrows");
    }
	
	// Update continuously to search
	IEnumerator GenerateArrows () {

        // This stops a second arrow being made for the same analysis frame while several game
        // frames pass before the song reaches a new one.
        int lastFrameSpawnedOn = 0;

        while (shouldGenerate)
        {
            int currentFrame = rhythmTool.CurrentFrame;
            // Looking ahead by the path length means an arrow spawned now reaches its target when
            // the song plays that frame. With a 60 frame path at frame 100, frame 160 is checked.
            int frameCurrentlyChecking = currentFrame + currentArrowPathLengthInFrames;

            if (frameCurrentlyChecking > lastFrameSpawnedOn)
            {
                // Generation stops past the last analysed frame, which can end it before the timer
                // does.
                if (frameCurrentlyChecking > rhythmTool.TotalFrames - 1)
                {
                    shouldGenerate = false;
                }
                else if(low[frameCurrentlyChecking].onset > currentLowThreshold)
                {
                    CreateArrow(frameCurrentlyChecking);
                    lastFrameSpawnedOn = frameCurrentlyChecking;
                }
                else if (mid[frameCurrentlyChecking].onset > currentMidThreshold)
                {
                    CreateArrow(frameCurrentlyChecking);
                    lastFrameSpawnedOn = frameCurrentlyChecking;
                }
                else if (high[frameCurrentlyChecking].onset > currentHighThreshold)
                {
                    CreateArrow(frameCurrentlyChecking);
                    lastFrameSpawnedOn = frameCurrentlyChecking;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Leftover arrows are removed without reporting misses, and attacking goes false so
        // ArrowChecker ignores keys again.
        DestroyArrows();
        attacking = false;
    }

    void CreateArrow(int frameToMakeArrowFor)
    {
        // The arrow is spawned far off screen so it is not seen at the origin before MoveArrow
        // first positions it.
        GameObject spawnedObj = Instantiate(arrowPrefab, new Vector3(-1000, -1000, 0f), Quaternion.identity);
        spawnedObj.transform.SetParent(arrowsParent.transform, false);

        Arrow arrow = spawnedObj.GetComponent<Arrow>();
        // Converts the path length from frames to seconds at 30 frames per second, so 60 frames
        // gives 2 seconds.
        arrow.arrowPathTimeInSeconds = currentArrowPathLengthInFrames / 30.0f;
        // Random.value is split into quarters, giving each lane about a one-in-four chance, and a
        // value of exactly 1 falls to West.
        float randomNum = Random.value;
        if (randomNum < .25f)
        {   
            arrow.arrowPath = currentArrowPaths[0];
            arrow.arrowType = ArrowTypes.North;
            spawnedObj.GetComponent<SpriteRenderer>().sprite = currentArrowSprites[0];
            ArrowChecker.Instance.arrows[0].Add(spawnedObj);
        }
        else if (randomNum < .5f)
        {
            arrow.arrowPath = currentArrowPaths[1];
            arrow.arrowType = ArrowTypes.East;
            spawnedObj.GetComponent<SpriteRenderer>().sprite = currentArrowSprites[1];
            ArrowChecker.Instance.arrows[1].Add(spawnedObj);
        }
        else if (randomNum < .75f)
        {
            arrow.arrowPath = currentArrowPaths[2];
            arrow.arrowType = ArrowTypes.South;
            spawnedObj.GetComponent<SpriteRenderer>().sprite = currentArrowSprites[2];
            ArrowChecker.Instance.arrows[2].Add(spawnedObj);
        }
        else
        {
            arrow.arrowPath = currentArrowPaths[3];
            arrow.arrowType = ArrowTypes.West;
            spawnedObj.GetComponent<SpriteRenderer>().sprite = currentArrowSprites[3];
            ArrowChecker.Instance.arrows[3].Add(spawnedObj);
        }
    }

    IEnumerator AttackTimer(float time)
    {
        yield return new WaitForSeconds(time);
        shouldGenerate = false;
    }

    public void StopAttackTimer()
    {
        // Stopping by name works because AttackTimer is started by name. Clearing shouldGenerate
        // makes GenerateArrows wind down on its next pass.
        StopCoroutine("AttackTimer");
        shouldGenerate = false;
    }

    void DestroyArrows()
    {
        // The array is collected first, so destroying arrows does not disturb the loop, and each
        // DestroyArrow also removes the front entry of its lane list.
        Arrow[] allArrows = arrowsParent.GetComponentsInChildren<Arrow>();
        foreach(Arrow ar in allArrows)
        {
            ar.DestroyArrow();
        }
    }
}
