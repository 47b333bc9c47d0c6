/*
 * Holds the enemy's health for the fight, applies damage to the player and the enemy, and redraws
 * both health labels every frame. Player health lives in Game.current. When either side reaches
 * zero, its health is clamped there and the turn controller's battle state switches to PlayerDead
 * or EnemyDead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour {

    public static CharacterManager Instance;

    public DialogueText Dialogue;

    public Text PlayerNameText;
  
    public Text PlayerHPText;
    public Text EnemyNameText;
    public Text EnemyHPText;


    int enemyMaxHealth;
    int enemyCurrentHealth;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {

        PlayerNameText.text = Game.current.name;
        PlayerHPText.text = Game.current.currentHealth.ToString();
        EnemyNameText.text = EnemyFightSequence.Instance.enemyName;
        // Both values start at the enemy's configured starting health, and the maximum is used
        // only for display.
        enemyMaxHealth = enemyCurrentHealth = EnemyFightSequence.Instance.startingHealth;
        EnemyHPText.text = enemyCurrentHealth.ToString();
	}

    public void DamagePlayer(int damage)
    {
        Game.current.currentHealth -= damage;
        if(Game.current.currentHealth <= 0)
        {
            Game.current.currentHealth = 0;
            TurnController.Instance.currentBattleState = BattleState.PlayerDead;
        }
    }

    public void DamageEnemy(int damage)
    {
        enemyCurrentHealth -= damage;
        if(enemyCurrentHealth <= 0)
        {
            enemyCurrentHealth = 0;
            TurnController.Instance.currentBattleState = BattleState.EnemyDead;
        }

    }

    void Update()
    {
        // Each frame overwrites the bare number written in Start with a current/max HP string.
        PlayerHPText.text = Game.current.currentHealth.ToString() + "/" + Game.current.maxHealth.ToString() + " HP";
        EnemyHPText.text = enemyCurrentHealth.ToString() + "/" + enemyMaxHealth.ToString() + " HP";
    }
}
