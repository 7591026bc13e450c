/*
 * A pooled enemy that walks toward the base, attacks on a timer once it arrives, and can be
 * pushed, frozen or killed. Update dispatches on eState unless the game is paused, then fades the
 * life bar, applies any remaining push and resets the speed multipliers. Awake caches components
 * and finds the GameOnLevel object. OnEnable resets per-life state so a pooled instance can be
 * reused. Every death path hands the object back to ObjectPool.
 */
using System;
using UnityEngine;

public class Enemy : MonoBehaviour
{
  public float moveSpeed = 1f;
  public float life = 10f;
  public float attackPower = 3f;
  public float attackRate = 1f;
  public float pushEffect = 1f;
  /// <summary>
  /// Chooses which State method Update runs. Only walking, attacking, dying and freeze do any work.
  /// </summary>
  public Enemy.EnemyState eState;
  protected float curMoveSpeed = 1f;
  protected float curAttackSpeed = 1f;
  protected Vector3 moveTarget;
  public GameOnLevel game;
  /// <summary>
  /// The colour faded during dying; its alpha drops from 1 to 0.
  /// </summary>
  private Color spriteColor = Color.black;
  public float curLife = 10f;
  public bool hasGetReadyAnim = false;
  public int moneyForKill = 0;
  private float curAttackPower = 3f;
  /// <summary>
  /// Starting far in the past makes the first attack fire as soon as the Idle state is reached.
  /// </summary>
  protected float lastTimeAttack = -100f;
  /// <summary>
  /// Starts fully transparent. A hit sets alpha to 0.7, and UpdateHealthBar fades it by 1 per
  /// second.
  /// </summary>
  private Color lifeBarColor = new Color(1f, 1f, 1f, 0.0f);
  private Vector3 position;
  protected SpriteRenderer spriteRenderer;
  public Transform attackHitEffect;
  public SpriteRenderer lifeBar;
  public SpriteRenderer lifeBarFrontPlane;
  public Transform attackPoint;
  public float attackRange;
  protected short attackSubstate;
  /// <summary>
  /// Multiplier on Hit2 damage. Freeze sets it, and thawing or OnEnable returns it to 1.
  /// </summary>
  private float freezeDamageMult = 1f;
  private float freezedAtTime;
  private float freezeTime;
  /// <summary>
  /// Saved only on entry into freeze, so a second freeze still returns to the state from before the
  /// first.
  /// </summary>
  private Enemy.EnemyState stateBeforeFreeze;
  private float animSpeedBeforFreeze;
  public Transform freezeExplPrefab;
  public Transform explosionPrefab;
  public Transform explosionPositionT;
  private Vector3 explosionPosition;
  protected Collider[] Colliders;
  public AudioClip[] AttackSounds;
  public AudioClip[] DieSounds;
  private bool soundPlayedOnFreeze;
  protected Animator animator;
  private AudioSource[] AudioSources;
  /// <summary>
  /// Push moves pushValue/pushSpeed units per second. For example, a push of 1 moves 20 units per
  /// second, and pushValue2 tracks the distance still to travel.
  /// </summary>
  private float pushSpeed = 0.05f;
  private float pushValue;
  private float pushValue2;
  protected virtual void Awake()
  {
    this.spriteRenderer = this.GetComponentInChildren<SpriteRenderer>();
    this.animator = this.GetComponentInChildren<Animator>();
    this.Colliders = this.GetComponents<Collider>();
    this.AudioSources = this.GetComponents<AudioSource>();
    this.lifeBarFrontPlane.color = this.lifeBar.color = this.lifeBarColor;
    this.curMoveSpeed = this.moveSpeed;
    this.curLife = this.life;
    this.curAttackPower = this.attackPower;
    this.curAttackSpeed = this.attackRate;
    if (this.explosionPositionT != null)
      this.explosionPosition = this.explosionPositionT.transform.position;
    else
      this.explosionPosition = this.transform.position;
    this.game = GameObject.Find("GameOnLevel").GetComponent<GameOnLevel>();
    // With a nonzero attackRange, attackPoint moves by |ScreenPositions[3].x - basePosition| -
    // attackRange along local -x, which changes where the enemy stops.
    if (this.attackRange != 0.0f)
      this.attackPoint.localPosition = this.attackPoint.localPosition - new Vector3(Mathf.Abs(this.game.ScreenPositions[3].x - this.game.basePosition) - this.attackRange, 0.0f, 0.0f);
    this.position = this.transform.position;
    // The target is where attackPoint lines up with basePosition. Example: base 0, enemy x 10 and
    // attackPoint x 8 give a target x of 2.
    this.Walk(new Vector3(this.game.basePosition + (this.transform.position.x - this.attackPoint.position.x), this.transform.position.y, this.transform.position.z));
    // A random start phase keeps enemies that spawn together from animating in step.
    this.animator.Play("Walk", 0, UnityEngine.Random.Range(0.0f, 1f));
  }
  /// <summary>
  /// Runs on every activation from the pool and relies on game having been set in Awake.
  /// </summary>
  protected virtual void OnEnable()
  {
    this.spriteColor = Color.black;
    foreach (Collider collider in this.Colliders)
      collider.enabled = true;
    this.curMoveSpeed = this.moveSpeed;
    this.curLife = this.life;
    this.curAttackPower = this.attackPower;
    this.curAttackSpeed = this.attackRate;
    this.freezeDamageMult = 1f;
    this.position = this.transform.position;
    this.Walk(new Vector3(this.game.basePosition + (this.transform.position.x - this.attackPoint.position.x), this.transform.position.y, this.transform.position.z));
    this.animator.speed = 1f;
    foreach (AudioSource audioSource in this.AudioSources)
      audioSource.UnPause();
    this.animator.Play("Walk", 0, UnityEngine.Random.Range(0.0f, 1f));
  }
  private void OnDisable()
  {
    // Black is the colour the code treats as unfrozen; Freeze sets blue.
    this.spriteRenderer.color = Color.black;
  }
  protected virtual void Update()
  {
    if (this.game.gamePaused)
      return;
    switch (this.eState)
    {
      case Enemy.EnemyState.walking:
        this.StateWalking();
        break;
      case Enemy.EnemyState.attacking:
        this.StateAttacking();
        break;
      case Enemy.EnemyState.dying:
        this.StateDying();
        break;
      case Enemy.EnemyState.freeze:
        this.StateFreeze();
        break;
      case Enemy.EnemyState.nothing:
        break;
    }
    this.UpdateHealthBar();
    this.UpdateBulletPushing();
    // The speeds go back to their base values after each frame, so a ChangeMoveSpeed or
    // ChangeAttackSpeed slowdown has to be applied again every frame to last.
    this.curMoveSpeed = this.moveSpeed;
    this.curAttackSpeed = this.attackRate;
  }
  protected void Walk(Vector3 target)
  {
    this.moveTarget = target;
    this.Walk();
  }
  protected virtual void Walk()
  {
    this.animator.SetInteger("state", 0);
    this.eState = Enemy.EnemyState.walking;
  }
  protected bool checkDistance()
  {
    return this.transform.position.x <= this.moveTarget.x + 0.3f;
  }
  protected virtual void StateWalking()
  {
    this.position = this.transform.position;
    // Steps toward the target at curMoveSpeed. Within 0.01 units it snaps onto the target and
    // starts attacking.
    this.position = Vector3.MoveTowards(this.position, this.moveTarget, this.curMoveSpeed * Time.deltaTime);
    if ((this.moveTarget - this.position).magnitude < 0.01f)
    {
      this.position = this.moveTarget;
      this.Attack();
    }
    this.transform.position = this.position;
  }
  private void UpdateBulletPushing()
  {
    // Push is applied only while walking or attacking; frozen, dying and removed enemies are not
    // moved.
    if (this.pushValue2 <= 0.0f || this.eState != Enemy.EnemyState.walking && this.eState != Enemy.EnemyState.attacking)
      return;
    this.position = this.transform.position;
    this.position.x += Time.deltaTime / this.pushSpeed * this.pushValue;
    this.pushValue2 -= Time.deltaTime / this.pushSpeed * this.pushValue;
    this.transform.position = this.position;
  }
  public void Hit(float damage, float push = 0)
  {
    // A new push replaces any remaining push instead of adding to it, and a frozen enemy takes no
    // push.
    if (this.eState != Enemy.EnemyState.freeze)
      this.pushValue = this.pushValue2 = push * this.pushEffect;
    this.Hit2(damage);
    AudioTools.PlayRandomSound(this.game.audioSourceBugHit, this.game.enemyHitSounds, true);
  }
  public void Hit2(float damage)
  {
    // While frozen, damage is multiplied by freezeDamageMult; thawing or reuse resets it to 1.
    this.curLife -= damage * this.freezeDamageMult;
    if (this.curLife <= 0.0f)
      this.Die();
    // The bar updates even on a killing hit, so it shows empty as the enemy dies.
    this.ShowHealthBar();
  }
  protected virtual void Attack()
  {
    this.eState = Enemy.EnemyState.attacking;
    // State 2 plays a get-ready animation before attacking, and state 1 attacks at once.
    if (this.hasGetReadyAnim)
      this.animator.SetInteger("state", 2);
    else
      this.animator.SetInteger("state", 1);
  }
  protected virtual void StateAttacking()
  {
    if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("GetReadyForAttack"))
      return;
    if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
    {
      // Example: an attackRate of 2 allows one attack every 0.5 seconds.
      if (Time.time - this.lastTimeAttack > 1f / this.curAttackSpeed)
      {
        this.animator.SetTrigger("Attack");
        AudioTools.PlayRandomSound(this.GetComponent<AudioSource>(), this.AttackSounds, false);
        this.lastTimeAttack = Time.time;
      }
      // If a push has moved the enemy more than 0.3 units past its target, it walks back.
      if (this.checkDistance())
        return;
      this.Walk();
    }
  }
  /// <summary>
  /// Deals curAttackPower to the base and spawns the optional hit effect at attackPoint.
  /// </summary>
  protected virtual void HitBase()
  {
    this.game.HitBase(this.curAttackPower);
    if (this.attackHitEffect == null)
      return;
    ObjectPool.InstantiateObjectInPool(this.attackHitEffect.gameObject, this.attackPoint.position, Quaternion.identity);
  }
  protected virtual void Die()
  {
    // The game is notified first, and the push is cancelled so the corpse stays put.
    this.game.KilledEnemy(this);
    this.pushValue = 0.0f;
    // A frozen enemy with a freezeExplPrefab shatters and returns to the pool at once, skipping
    // the steps below. Without the prefab it gets its animation speed and colour back and dies
    // normally.
    if (this.eState == Enemy.EnemyState.freeze)
    {
      if (this.freezeExplPrefab != null)
      {
        if (this.explosionPositionT != null)
          this.explosionPosition = this.explosionPositionT.transform.position;
        else
          this.explosionPosition = this.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
        ObjectPool.InstantiateObjectInPool(this.freezeExplPrefab.gameObject, this.explosionPosition, Quaternion.identity);
        ObjectPool.DestroyObjectInPool(this.gameObject);
        return;
      }
      this.animator.speed = this.animSpeedBeforFreeze;
      this.spriteRenderer.color = Color.black;
    }
    foreach (Collider collider in this.Colliders)
      collider.enabled = false;
    // Random.Range(0, 2) returns 0 or 1, so an enemy with an explosion prefab explodes half the
    // time. Otherwise it plays the Die animation and fades out.
    if (UnityEngine.Random.Range(0, 2) == 1 && this.explosionPrefab != null)
    {
      if (this.explosionPositionT != null)
        this.explosionPosition = this.explosionPositionT.transform.position;
      else
        this.explosionPosition = this.transform.position + new Vector3(0.0f, 0.8f, 0.0f);
      ObjectPool.InstantiateObjectInPool(this.explosionPrefab.gameObject, this.explosionPosition, Quaternion.identity);
      this.Invoke("DestroyThisEnemy", 0.1f);
      // The nothing state stops Update from acting during the 0.1-second delay before removal.
      this.eState = Enemy.EnemyState.nothing;
    }
    else
    {
      this.animator.SetTrigger("Die");
      this.eState = Enemy.EnemyState.dying;
      AudioTools.PlayRandomSound(this.GetComponent<AudioSource>(), this.DieSounds, true);
    }
  }
  protected void DestroyThisEnemy()
  {
    ObjectPool.DestroyObjectInPool(this.gameObject);
  }
  private void StateDying()
  {
    // Fading waits until the animator reaches Dead. At 1 alpha per second, removal comes about one
    // second later.
    if (!this.animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"))
      return;
    this.spriteColor.a -= 1f * Time.deltaTime;
    this.spriteRenderer.color = this.spriteColor;
    if (this.spriteColor.a > 0.0f)
      return;
    this.DestroyThisEnemy();
  }
  public virtual void Freeze(float damge, float freezeDamgeMult, float freezeTime)
  {
    // Freeze damage is not multiplied and does not call Die here. StateFreeze handles a kill when
    // the freeze ends, unless a Hit2 during the freeze kills the enemy first.
    this.curLife -= damge;
    this.ShowHealthBar();
    if (this.eState != Enemy.EnemyState.freeze)
    {
      this.stateBeforeFreeze = this.eState;
      this.animSpeedBeforFreeze = this.animator.speed;
    }
    this.eState = Enemy.EnemyState.freeze;
    // Freezing again restarts the timer with the new duration and multiplier.
    this.freezedAtTime = Time.time;
    this.freezeTime = freezeTime;
    this.freezeDamageMult = freezeDamgeMult;
    this.spriteRenderer.color = Color.blue;
    this.animator.speed = 0.0f;
    foreach (AudioSource audioSource in this.AudioSources)
      audioSource.Pause();
  }
  private void StateFreeze()
  {
    // Time.time is used, so the freeze counts down by elapsed game time.
    if (Time.time - this.freezedAtTime < this.freezeTime)
      return;
    // An enemy that survives returns to its saved state, speed, colour and audio, and one at zero
    // life or below dies still frozen.
    if (this.curLife > 0.0f)
    {
      this.freezeDamageMult = 1f;
      this.eState = this.stateBeforeFreeze;
      this.animator.speed = this.animSpeedBeforFreeze;
      this.spriteRenderer.color = Color.black;
      foreach (AudioSource audioSource in this.AudioSources)
        audioSource.UnPause();
    }
    else
      this.Die();
  }
  private void ShowHealthBar()
  {
    // The bar's x scale is the fraction of life left, never below 0. For example, 4 of 10 gives
    // 0.4.
    this.lifeBarFrontPlane.transform.localScale = new Vector3(Mathf.Max(0.0f, this.curLife / this.life), this.lifeBarFrontPlane.transform.localScale.y, this.lifeBarFrontPlane.transform.localScale.z);
    this.lifeBarColor.a = 0.7f;
    this.lifeBarFrontPlane.color = this.lifeBar.color = this.lifeBarColor;
  }
  private void UpdateHealthBar()
  {
    if (this.lifeBarColor.a <= 0.0f)
      return;
    this.lifeBarColor.a -= Time.deltaTime;
    this.lifeBarFrontPlane.color = this.lifeBar.color = this.lifeBarColor;
  }
  public virtual void ChangeMoveSpeed(float speedMult)
  {
    // Several calls within one frame compound. For example, 0.5 twice leaves a quarter of the
    // speed until Update resets it.
    this.curMoveSpeed *= speedMult;
  }
  public void ChangeAttackSpeed(float speedMult)
  {
    this.curAttackSpeed *= speedMult;
  }
  public enum EnemyState
  {
    idle,
    walking,
    hitting,
    attacking,
    dying,
    freeze,
    nothing,
  }
}
