/*
 * Runs the snake-god sequence: Start rebuilds the scene from the saved flags on Game.current, and
 * public coroutines play each cutscene step. Each step sets PlayerMovement.inCutscene, hides the
 * clock while the screen is black, shows dialogue and waits until DialogueText.showingText turns
 * false, moves the camera with CameraFollow.target, and sets its save flag near the end. Awake
 * publishes the singleton so triggers can start coroutines on it. Start caches the dialogue box
 * and clock that every later step uses, so the steps must not run before Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnakeGodCutsceneController : MonoBehaviour
{
  /// <summary>
  /// Set in Awake; the trigger script starts coroutines on this instance by name.
  /// </summary>
  public static SnakeGodCutsceneController Instance;
  private DialogueText Dialogue;
  private GameObject DialogueBox;
  private GameObject Clock;

  /// <summary>
  /// Every enemy needs an NPCMovement component; the bone steps and Start change its speed and
  /// resting time.
  /// </summary>
  public GameObject[] enemies;
  /// <summary>
  /// Index 0 and 1 are tied to triggerBlockage1 and triggerBlockage2 in Start, so the array needs
  /// at least two entries.
  /// </summary>
  public GameObject[] blockages;
  /// <summary>
  /// Index 0 to 2 match Bone1, Bone2, Bone3 and the three triggerBone flags; each entry needs an
  /// Animation component.
  /// </summary>
  public GameObject[] bones;
  public GameObject snakeHead;
  public Transform stranger;
  public Transform pathStart;

  /// <summary>
  /// Keys passed to DialogueRepo.GetDialogue; the snake god's own lines use the literal keys
  /// written inline below.
  /// </summary>
  private string snakeGodStranger1 = "SNAKE_GOD_STRANGER_1";
  private string snakeGodStranger2 = "SNAKE_GOD_STRANGER_2";
  private string snakeGodStranger3 = "SNAKE_GOD_STRANGER_3";

  private string snakeBlockageDialogueVariable = "SNAKE_GOD_BLOCKAGE";
  private string snakePieceDialogueVariable = "SNAKE_GOD_CORPSE_PIECE";
  private string snakePiece2DialogueVariable = "SNAKE_GOD_CORPSE_PIECE_2";
  private string snakeSkullDialogueVariable = "SNAKE_GOD_CORPSE_SKULL";
  private string snakeEssenceDialogueVariable = "SNAKE_GOD_ESSENCE";
  private string snakeShardDialogueVariable = "SNAKE_GOD_SHARD";

  private void Awake()
  {
    Instance = this;
  }

  // Start is called before the first frame update
  void Start()
  {
    // DialogueText.Instance and AnalogClock.Instance must already be set when Start runs, or these
    // lookups fail.
    Dialogue = DialogueText.Instance;
    DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    Clock = AnalogClock.Instance.gameObject;

    // The finished state is checked first, so a finished save never reapplies the single bone
    // flags below.
    if (Game.current.triggerSnakeGodFinished)
    {
      Destroy(snakeHead.GetComponent<ActionReceiver>());
      foreach (GameObject enemy in enemies)
      {
        // Equals the two 0.1 and 2 steps from Bone1 and Bone2 combined; Bone3 does not change the
        // enemies.
        enemy.GetComponent<NPCMovement>().moveSpeed += 0.2f;
        enemy.GetComponent<NPCMovement>().restingTime -= 4f;
      }
      foreach (GameObject bone in bones)
      {
        Destroy(bone);
      }

      foreach (GameObject blockage in blockages)
      {
        Destroy(blockage);
      }

      Destroy(stranger.gameObject);
    }
    else if (Game.current.triggerSnakeGodStarted)
    {
      Destroy(stranger.gameObject);
      if (Game.current.triggerBlockage1)
      {
        Destroy(blockages[0]);
      }

      if (Game.current.triggerBlockage2)
      {
        Destroy(blockages[1]);
      }

      if (Game.current.triggerBone1)
      {
        // Each bone flag reapplies the same change that its coroutine made live, because enemy
        // speeds are not saved themselves. For example, a save with triggerBone1 and triggerBone2
        // set gives +0.2 speed and -4 resting time.
        foreach (GameObject enemy in enemies)
        {
          enemy.GetComponent<NPCMovement>().moveSpeed += 0.1f;
          enemy.GetComponent<NPCMovement>().restingTime -= 2f;
        }

        Destroy(bones[0]);
      }

      if (Game.current.triggerBone2)
      {
        foreach (GameObject enemy in enemies)
        {
          enemy.GetComponent<NPCMovement>().moveSpeed += 0.1f;
          enemy.GetComponent<NPCMovement>().restingTime -= 2f;
        }

        Destroy(bones[1]);
      }

      if (Game.current.triggerBone3)
      {
        Destroy(bones[2]);
      }
    }
  }

  public IEnumerator Scene1()
  {
    PlayerMovement.Instance.inCutscene = true;
    // Sets the animator to the facing-up pose while movement is locked.
    PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0f);
    PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1f);

    Camera.main.GetComponent<CameraFollow>().target = stranger;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue(snakeGodStranger1), "Stranger", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    // The fader coroutine is started by its string name, and isFading is polled to tell when it is
    // done.
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    SetClockInvis();
    // The player is moved 0.7 units below the stranger while the screen is black, so the jump is
    // not seen.
    PlayerMovement.Instance.transform.position = stranger.position + Vector3.down * 0.7f;
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue(snakeGodStranger2), "Stranger", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    // The camera pans to pathStart for the third line and returns to the player before the next
    // fade.
    Camera.main.GetComponent<CameraFollow>().target = pathStart;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue(snakeGodStranger3), "Stranger", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = PlayerMovement.Instance.transform;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    // The stranger is removed while the screen is black, so it does not vanish in view.
    Destroy(stranger.gameObject);
    SetClockSolid();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Game.current.triggerSnakeGodStarted = true;
    PlayerMovement.Instance.inCutscene = false;
  }

  /// <summary>
  /// FadeBlockage runs alongside the dialogue and is not awaited, so movement can unlock before or
  /// after the object is gone.
  /// </summary>
  public IEnumerator MoveBlockage(GameObject obj)
  {
    PlayerMovement.Instance.inCutscene = true;

    StartCoroutine("FadeBlockage", obj);

    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakeBlockageDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    PlayerMovement.Instance.inCutscene = false;
  }

  /// <summary>
  /// Lowers alpha from 1 by 2 per second, about half a second in all. At 60 fps, each frame lowers
  /// it by about 0.033, so it takes about 30 frames. RGB is kept.
  /// </summary>
  private IEnumerator FadeBlockage(GameObject obj)
  {
    SpriteRenderer[] rends = obj.GetComponentsInChildren<SpriteRenderer>();
    float val = 1f;
    while (val > 0f)
    {
      foreach (SpriteRenderer rend in rends)
      {
        rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, val);
      }

      // Mathf.Max clamps val at 0, which ends the loop. Alpha 0 is never written, because the
      // object is destroyed right after.
      val = Mathf.Max(0f, val - Time.deltaTime * 2f);
      yield return new WaitForEndOfFrame();
    }

    Destroy(obj);
  }


  /// <summary>
  /// Bone2 follows the same order as this step, and Bone3 follows it without the enemy change.
  /// </summary>
  public IEnumerator Bone1()
  {
    PlayerMovement.Instance.inCutscene = true;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    SetClockInvis();

    // Enemies are changed while the screen is black; Start reapplies this from triggerBone1 on a
    // later load.
    foreach (GameObject enemy in enemies)
    {
      enemy.GetComponent<NPCMovement>().moveSpeed += 0.1f;
      enemy.GetComponent<NPCMovement>().restingTime -= 2f;
    }

    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    // Plays the legacy Animation on the bone before the pickup text is shown.
    bones[0].GetComponent<Animation>().Play();
    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakePieceDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = snakeHead.transform;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue("SNAKE_GOD_1"), "Snake God", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = PlayerMovement.Instance.transform;
    Destroy(bones[0]);
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    SetClockSolid();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    // The flag is set before the last line, so a save taken during that text already counts this
    // bone.
    Game.current.triggerBone1 = true;

    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakePiece2DialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    PlayerMovement.Instance.inCutscene = false;
  }

  public IEnumerator Bone2()
  {
    PlayerMovement.Instance.inCutscene = true;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    SetClockInvis();

    foreach (GameObject enemy in enemies)
    {
      enemy.GetComponent<NPCMovement>().moveSpeed += 0.1f;
      enemy.GetComponent<NPCMovement>().restingTime -= 2f;
    }

    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    bones[1].GetComponent<Animation>().Play();
    // Uses the same pickup text key as Bone1 and Bone3; only the snake god line differs.
    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakePieceDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = snakeHead.transform;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue("SNAKE_GOD_2"), "Snake God", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = PlayerMovement.Instance.transform;
    Destroy(bones[1]);
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    SetClockSolid();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Game.current.triggerBone2 = true;

    PlayerMovement.Instance.inCutscene = false;
  }

  public IEnumerator Bone3()
  {
    PlayerMovement.Instance.inCutscene = true;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    SetClockInvis();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    bones[2].GetComponent<Animation>().Play();
    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakePieceDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = snakeHead.transform;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue("SNAKE_GOD_3"), "Snake God", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = PlayerMovement.Instance.transform;
    Destroy(bones[2]);
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    SetClockSolid();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Game.current.triggerBone3 = true;

    PlayerMovement.Instance.inCutscene = false;
  }

  /// <summary>
  /// The final step: it destroys no bone, grants EssenceOfDenial, adds one to
  /// totalMemoriesCollected and gives a denial shard. Then it sets triggerSnakeGodFinished, which
  /// makes Start remove snakeHead's ActionReceiver on a later load.
  /// </summary>
  public IEnumerator Head()
  {
    PlayerMovement.Instance.inCutscene = true;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
    SetClockInvis();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakeSkullDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = snakeHead.transform;
    Dialogue.DisplayVNText(DialogueRepo.Instance.GetDialogue("SNAKE_GOD_4"), "Snake God", DialogueBox, true);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);

    Camera.main.GetComponent<CameraFollow>().target = PlayerMovement.Instance.transform;
    ScreenFader.Instance.StartCoroutine("FadeToBlack");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    SetClockSolid();
    ScreenFader.Instance.StartCoroutine("FadeToClear");
    yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakeEssenceDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);
    // The item is added only after the essence text closes, and the shard only after its own text
    // closes.
    Game.current.questItems.Add(new QuestItem(questItemTypes.EssenceOfDenial));
    Game.current.totalMemoriesCollected++;
    Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(snakeShardDialogueVariable), DialogueBox);
    yield return new WaitUntil(() => !DialogueText.Instance.showingText);
    Game.current.shards.Add(new Shard(shardTypes.denial));

    Game.current.triggerSnakeGodFinished = true;

    PlayerMovement.Instance.inCutscene = false;
  }

  /// <summary>
  /// In Unity, GetComponentsInChildren also returns the root's own Image. Every image is tinted
  /// white with alpha 0, so any other tint is lost.
  /// </summary>
  private void SetClockInvis()
  {
    Clock.GetComponent<Image>().color = new Color(1, 1, 1, 0f);
    foreach (Image image in Clock.GetComponentsInChildren<Image>())
    {
      image.color = new Color(1, 1, 1, 0f);
    }
  }

  /// <summary>
  /// Restores full alpha on the same images, with a white tint.
  /// </summary>
  private void SetClockSolid()
  {
    Clock.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
    foreach (Image image in Clock.GetComponentsInChildren<Image>())
    {
      image.color = new Color(1, 1, 1, 1);
    }
  }
}
