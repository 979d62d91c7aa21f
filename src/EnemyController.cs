using NodeCanvas.BehaviourTrees;
using UnityEngine;

/// <summary>
/// Animation events on this object's clips call the public methods in the Animation Events section
/// by name, so renaming them unhooks the clips.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(EnemyAttributes))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(EnemyUIController))]
public class EnemyController : MonoBehaviour
{
    public enum EnemyActionState
    {
        Attack,
        Standoff,
        Stagger,
        Dead
    }

    private enum EnemyAttackType
    {
        Normal,
        Heavy
    }

    // enemy detection
    public string PlayerTag;
    public string PlayerLayerName;

    public Vector3 AttackDetectionPosition;

    public float AttackDetectionRadius;

    public bool ShowAttackDetectionOnDrawGizmosSelected;

    public Vector3 DodgeDetectionPosition;
    public float DodgeDetectionRadius;
    public bool ShowDodgeDetectionOnDrawGizmosSelected;

    // enemy attack
    [Header("Attack")] public AttackStatsSO NormalAttackStats;
    public AttackStatsSO HeavyAttackStats;

    // sounds
    public AudioSource AudioSourceWhoosh;
    public AudioSource AudioSourceHit;

    // some vfx and sfx
    public GameObject HeavyAttackCueVFXObject;
    public AudioClip HeavyAttackCueAudio;

    // hit info to control script
    public bool InBulletTime;

    // enemy behavior info
    [Header("Behavior Info")] public float DistanceToPlayer;
    public bool InScreen;
    public float AttackCoolDownTimer;

    // for aggression
    public bool AggressionToken;
    public float IdealStandoffDistance;

    // drop
    [Space(10)] public Transform DropPosition;

    // component
    [Space(10)] private EnemyAttributes _attributes;

    private EnemyUIController _enemyUIController;

    // reference
    private GameObject _target;

    private Animator _animator;

    // enemy state, hah
    [Header("State")] [SerializeField] private EnemyActionState _currentState;

    // animation IDs
    private int _animIDReact;
    private int _animIDReactionType;
    private int _animIDFBSpeed;
    private int _animIDLRSpeed;
    private int _animIDNormalAttack;
    private int _animIDHeavyAttack;
    private int _animIDHeavyJumpAttack;
    private int _animIDDie;

    // behavior parameteresr
    [Range(0f, 1f)] public float RotationSmoothTime = 0.05f;
    private float _targetRotation;
    private float _rotationVelocity;

    private float _bulletTimeSpeed = 1;

    private float _fbSpeed;
    private float _lrSpeed;
    private EnemyAttackType _attackType;
    [SerializeField] private bool _attackInvalidByDodge;

    // jump attack air tracking
    private float _airTracingStartNormalizedTime;
    private float _airTracingEndNormalizedTime;
    private bool _airTracing;
    private float _airTracingSmoothTime;
    private Vector3 _airTracingTargetPosition;
    private Vector2 _airTracingVelocity;

    // event
    public delegate void EventReturnTokenHandler(bool hot);

    public event EventReturnTokenHandler ReturnTokenDelegate;

    /// <summary>
    /// The change check compares against the unclamped value. Setting 3 while the value is 2 still
    /// sends 2 to the animator again.
    /// </summary>
    public float FBSpeed
    {
        get => _fbSpeed;
        set
        {
            if (!Mathf.Approximately(_fbSpeed, value))
            {
                _fbSpeed = Mathf.Clamp(value, -2f, 2f);
                OnFBSpeedChanged();
            }
        }
    }

    public float LRSpeed
    {
        get => _lrSpeed;
        set
        {
            if (!Mathf.Approximately(_lrSpeed, value))
            {
                _lrSpeed = Mathf.Clamp(value, -1f, 1f);
                OnLRSpeedChanged();
            }
        }
    }

    /// <summary>
    /// The threat indicator is only touched on a real change. It switches to the attack look only
    /// in the Attack state.
    /// </summary>
    public EnemyActionState CurrentState
    {
        get => _currentState;
        set
        {
            if (_currentState != value)
            {
                _currentState = value;
                _enemyUIController.ThreatIndicatorStateChange(value == EnemyActionState.Attack);
            }
        }
    }

    private void Start()
    {
        // reference
        _animator = GetComponent<Animator>();
        // The target is resolved once. AirTracing also expects a CharacterController on it.
        _target = Targeting.GetSingleTarget(PlayerTag);
        _attributes = GetComponent<EnemyAttributes>();
        _attributes.OnDieDelegate += Die;
        _enemyUIController = GetComponent<EnemyUIController>();

        AssignAnimationIDs();

        // cool down timer
        AttackCoolDownTimer = Random.Range(0f, 2f * _attributes.AttackCoolDown);
    }

    private void Update()
    {
        // Once Dead, the enemy neither turns nor checks dodges.
        if (CurrentState != EnemyActionState.Dead)
        {
            FocusOnPlayer();
            PlayerDodge();
        }
    }

    private void LateUpdate()
    {
        // Die disables the CharacterController, so tracing stops with the Dead state.
        if (CurrentState != EnemyActionState.Dead)
        {
            AirTracing();
        }
    }

    private void AssignAnimationIDs()
    {
        _animIDReactionType = Animator.StringToHash("ReactionType");
        _animIDReact = Animator.StringToHash("React");
        _animIDFBSpeed = Animator.StringToHash("FBSpeed");
        _animIDLRSpeed = Animator.StringToHash("LRSpeed");
        _animIDNormalAttack = Animator.StringToHash("NormalATK");
        _animIDHeavyAttack = Animator.StringToHash("HeavyATK");
        _animIDHeavyJumpAttack = Animator.StringToHash("HeavyJumpATK");
        _animIDDie = Animator.StringToHash("Die");
    }

    /************************************
     *                                  *
     *          Core Functions          *
     *                                  *
    ************************************/

    /// <summary>
    /// always focus & distance checking
    /// </summary>
    private void FocusOnPlayer()
    {
        // Turning is suspended mid-jump so the leap keeps its takeoff heading. Distance is still
        // refreshed every frame.
        if (!_airTracing)
        {
            UpdateRotationByTarget(_target);
        }

        // update distance
        DistanceToPlayer = (_target.transform.position - transform.position).magnitude;
    }

    /// <summary>
    /// enemy locomotion, and bullet time support
    /// </summary>
    /// <param name="targetRotation"></param>
    /// <param name="rotationSmoothTime"></param>
    private void CharacterRotation(float targetRotation, float rotationSmoothTime)
    {
        _targetRotation = targetRotation;
        float rotation;
        // In bullet time the smooth time is divided by the speed, so turning slows down. For
        // example, 0.05 at speed 0.2 becomes 0.25. _bulletTimeSpeed must not be 0.
        if (InBulletTime)
        {
            rotation = Mathf.SmoothDampAngle(transform.eulerAngles.y, _targetRotation, ref _rotationVelocity,
                rotationSmoothTime / _bulletTimeSpeed);
        }
        else
        {
            rotation = Mathf.SmoothDampAngle(transform.eulerAngles.y, _targetRotation, ref _rotationVelocity,
                rotationSmoothTime);
        }

        transform.rotation = Quaternion.Euler(0.0f, rotation, 0.0f);
    }

    /// <summary>
    /// rotation by vector from transform to target
    /// </summary>
    /// <param name="target"></param>
    private void UpdateRotationByTarget(GameObject target)
    {
        // vector from current transfrom to target transform;
        Vector3 fromSelfToTarget = target.transform.position - transform.position;
        // prevent jump when calculating
        fromSelfToTarget.y = 0;
        // Only the yaw is taken, so the enemy never pitches toward a higher or lower target.
        float yAngle = Quaternion.LookRotation(fromSelfToTarget).eulerAngles.y;

        // update rotation
        CharacterRotation(yAngle, RotationSmoothTime);
    }

    /// <summary>
    /// update animation
    /// </summary>
    private void OnFBSpeedChanged()
    {
        _animator.SetFloat(_animIDFBSpeed, _fbSpeed);
    }

    private void OnLRSpeedChanged()
    {
        _animator.SetFloat(_animIDLRSpeed, _lrSpeed);
    }

    // ReSharper disable Unity.PerformanceAnalysis
    /// <summary>
    /// function called by animation event
    /// </summary>
    private void Attack()
    {
        // forget about attack when in bullet time
        if (!InBulletTime && !_attackInvalidByDodge)
        {
            // The sphere offset is rotated with the enemy. Only colliders on the named player
            // layer count, and triggers are ignored.
            var hitObjects = Physics.OverlapSphere(transform.position + transform.rotation * AttackDetectionPosition,
                AttackDetectionRadius, 1 << LayerMask.NameToLayer(PlayerLayerName), QueryTriggerInteraction.Ignore);
            if (hitObjects.Length != 0)
            {
                // Every overlapping collider gets the attack and replays the hit sound. A player
                // with several colliders is hit once per collider.
                foreach (var hitObject in hitObjects)
                {
                    var hitObjectGameObject = hitObject.gameObject;

                    AttackStatsSO attackStats = null;

                    // _attackType is set by NormalAttack, HeavyAttack or HeavyJumpAttack before
                    // the animation fires this event.
                    switch (_attackType)
                    {
                        case EnemyAttackType.Normal:
                            attackStats = NormalAttackStats;
                            break;
                        case EnemyAttackType.Heavy:
                            attackStats = HeavyAttackStats;
                            break;
                    }

                    if (attackStats != null)
                    {
                        var attackInfo = AttackInfo.AttackStatsToInfo(attackStats, gameObject);
                        hitObjectGameObject.GetComponent<PlayerController>()?.ReceiveAttack(attackInfo);
                        AudioSourceHit.clip = attackStats.HitSound;
                        AudioSourceHit.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// receive dodge info and pass it into EnemyControl.
    /// pass to PlayerController.
    /// player class must have a method "DodgeIntoBulletTime".
    /// </summary>
    private void PlayerDodge()
    {
        // dodge only accepted when enemy is attacking
        switch (CurrentState)
        {
            // Runs every frame while attacking. The dodge sphere sits apart from the attack sphere
            // so a dodge can register before the hit lands.
            case EnemyActionState.Attack:
                // player dodge detection a bit advanced than EnemyController
                var dodgeHits = Physics.OverlapSphere(
                    transform.position + transform.rotation * DodgeDetectionPosition,
                    DodgeDetectionRadius, 1 << LayerMask.NameToLayer(PlayerLayerName),
                    QueryTriggerInteraction.Ignore);
                if (dodgeHits.Length != 0)
                {
                    foreach (var dodgeHit in dodgeHits)
                    {
                        var dodgeHitGameObject = dodgeHit.gameObject;

                        // Every collider on the player layer must carry a PlayerController,
                        // because the first lookup is not null-checked.
                        if (dodgeHitGameObject.GetComponent<PlayerController>().CurrentState ==
                            PlayerController.ActionState.Dodge)
                        {
                            dodgeHitGameObject.GetComponent<PlayerController>()?.DodgeIntoBulletTime();
                            // Only voids the current swing. OnEndAttack re-arms it.
                            _attackInvalidByDodge = true;
                        }
                    }
                }

                break;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // visualize attack detection
        if (ShowAttackDetectionOnDrawGizmosSelected)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position + transform.rotation * AttackDetectionPosition,
                AttackDetectionRadius);
        }

        // visualize dodge detection 
        if (ShowDodgeDetectionOnDrawGizmosSelected)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position + transform.rotation * DodgeDetectionPosition,
                DodgeDetectionRadius);
        }
    }

    /// <summary>
    /// called by hurt player or hit something. player calls this method
    /// </summary>
    /// <param name="attackInfo">Primarily use 'Damage', 'Reaction' to calculate reaction and damage.</param>
    public void ReceiveAttack(AttackInfo attackInfo)
    {
        // only receive attack when not death
        if (CurrentState != EnemyActionState.Dead)
        {
            // when in bullet time or power attack triggered, gonna have a reaction
            if (InBulletTime || attackInfo.InterruptionLevel > _attributes.AntiInterruptLevel)
            {
                // The integers 1 to 4 must match the animator's ReactionType values. Any other
                // reaction leaves the previous integer in place.
                switch (attackInfo.Reaction)
                {
                    case ReactionType.Left:
                        _animator.SetInteger(_animIDReactionType, 1);
                        break;
                    case ReactionType.Stub:
                        _animator.SetInteger(_animIDReactionType, 2);
                        break;
                    case ReactionType.Right:
                        _animator.SetInteger(_animIDReactionType, 3);
                        break;
                    case ReactionType.Heavy:
                        _animator.SetInteger(_animIDReactionType, 4);
                        break;
                }

                _animator.SetTrigger(_animIDReact);

                // to inform that the enemy is triggered so that player can start bullet time, if it is not
                CurrentState = EnemyActionState.Stagger;

                // cancel any air tracing
                _airTracing = false;
            }

            // Damage comes after the reaction so the state is Stagger before the attributes handle
            // it.
            _attributes.TakeDamage(attackInfo.Damage, attackInfo.GenerateAnger);
        }
    }

    /// <summary>
    /// These callbacks come from the required Renderer. In the editor, Scene view cameras also
    /// count as seeing it.
    /// </summary>
    private void OnBecameInvisible()
    {
        InScreen = false;
        _enemyUIController.ShowThreatIndicator(true);
    }

    private void OnBecameVisible()
    {
        InScreen = true;
        _enemyUIController.ShowThreatIndicator(false);
    }


    /// <summary>
    /// to keep jump attack at smallest radius
    /// </summary>
    private void AirTracing()
    {
        // The goal is the player's position at takeoff, not the live position. The enemy is
        // steered to a point short of it by both controllers' radii, so it lands touching the
        // player without overlapping.
        if (_airTracing)
        {
            var selfXZ = new Vector2(transform.position.x, transform.position.z);
            var targetXZ = new Vector2(_airTracingTargetPosition.x, _airTracingTargetPosition.z);

            var targetToSelfXZ = selfXZ - targetXZ; // vector form target to self
            var offsetPositionXZ = targetXZ + targetToSelfXZ.normalized *
                (_target.GetComponent<CharacterController>().radius + GetComponent<CharacterController>().radius);

            // This smooth time is multiplied by _bulletTimeSpeed, not divided as in
            // CharacterRotation.
            var currentXZPosition = Vector2.SmoothDamp(selfXZ, offsetPositionXZ, ref _airTracingVelocity,
                _airTracingSmoothTime * _bulletTimeSpeed);

            var currentPosition = new Vector3(currentXZPosition.x, transform.position.y, currentXZPosition.y);
            var characterController = GetComponent<CharacterController>();
            if (characterController.enabled)
            {
                // SimpleMove takes a velocity and ignores y. Dividing this frame's step by
                // deltaTime turns it into one, and gravity still applies.
                characterController.SimpleMove((currentPosition - transform.position) / Time.deltaTime);
            }
        }
    }

    /************************************
    *                                  *
    *        Animation Events          *
    *                                  *
    ************************************/
    /// <summary>
    /// Animation events begin
    /// </summary>
    public void ExecuteAttack()
    {
    }

    /// <summary>
    /// Animation event that applies the hit at the swing's damage frame.
    /// </summary>
    public void AttackDetect()
    {
        Attack();
    }

    /// <summary>
    /// play sound FX
    /// </summary>
    public void PlayFX()
    {
        switch (_attackType)
        {
            case EnemyAttackType.Normal:
                AudioSourceWhoosh.clip = NormalAttackStats.WhooshSound;
                AudioSourceWhoosh.Play();
                break;
            case EnemyAttackType.Heavy:
                AudioSourceWhoosh.clip = HeavyAttackStats.WhooshSound;
                AudioSourceWhoosh.Play();
                break;
        }
    }

    /// <summary>
    /// called when heavy attack is preparing
    /// </summary>
    public void PlayHeavyAttackCue()
    {
        // The cue shares AudioSourceHit, so it cuts off any hit sound still playing.
        HeavyAttackCueVFXObject.GetComponent<ParticleSystem>().Play();
        AudioSourceHit.clip = HeavyAttackCueAudio;
        AudioSourceHit.Play();
    }

    /// <summary>
    /// standoff, no damage counting.
    /// </summary>
    public void SetStandoff()
    {
        _airTracing = false;
        CurrentState = EnemyActionState.Standoff;
        // At level 0, any blow with an interruption level above 0 causes a reaction.
        _attributes.ChangeAntiInterruptLevel(0);
    } // SetStandoff

    /// <summary>
    /// normal attack
    /// </summary>
    public void NormalAttack()
    {
        CurrentState = EnemyActionState.Attack;
        _attackType = EnemyAttackType.Normal;
        _attributes.ChangeAntiInterruptLevel(NormalAttackStats.AntiInterruptLevel);
        _animator.SetTrigger(_animIDNormalAttack);
    }

    // HeavyAttack
    public void HeavyAttack()
    {
        CurrentState = EnemyActionState.Attack;
        _attackType = EnemyAttackType.Heavy;
        _attributes.ChangeAntiInterruptLevel(HeavyAttackStats.AntiInterruptLevel);
        _attributes.ResetAnger();
        _animator.SetTrigger(_animIDHeavyAttack);
    }

    /// <summary>
    /// heavy attack, jump+landing with animation events attack and vfx
    /// </summary>
    public void HeavyJumpAttack()
    {
        CurrentState = EnemyActionState.Attack;
        _attackType = EnemyAttackType.Heavy;
        _attributes.ChangeAntiInterruptLevel(HeavyAttackStats.AntiInterruptLevel);
        _attributes.ResetAnger();

        _animator.SetTrigger(_animIDHeavyJumpAttack);
    } // HeavyJumpAttack

    /// <summary>
    /// jump to exactly where player's position. it determines two phases of air time.
    /// </summary>
    public void HeavyJumpTakeOff()
    {
        // set air tracking info
        var clipInfos = _animator.GetCurrentAnimatorClipInfo(0);
        // Must run as an event on the clip playing on layer 0. That clip should carry both the
        // HeavyJumpTakeOff and HeavyJumpLanding events, otherwise the times from the previous jump
        // remain.
        var currentClip = clipInfos[0].clip;
        var events = currentClip.events;
        foreach (var animationEvent in events)
        {
            if (animationEvent.functionName == "HeavyJumpTakeOff")
            {
                _airTracingStartNormalizedTime = animationEvent.time / currentClip.length;
            }
            else if (animationEvent.functionName == "HeavyJumpLanding")
            {
                _airTracingEndNormalizedTime = animationEvent.time / currentClip.length;
            }
        }

        // The smooth time is the airborne share of the clip. For example, events at 0.5 s and 1.5
        // s in a 2 s clip give 0.25 and 0.75, so 0.5.
        _airTracingSmoothTime = _airTracingEndNormalizedTime - _airTracingStartNormalizedTime;
        _airTracingTargetPosition = _target.transform.position;

        _airTracing = true;
    } // HeavyJumpTakeOff

    public void HeavyJumpLanding()
    {
        _airTracing = false;
    } // HeavyJumpLanding

    /// <summary>
    /// begin to slow down enemy movement
    /// </summary>
    /// <param name="speed">MaxSpeedAccepted</param>
    public void BulletTimeStart(float speed)
    {
        // The same factor slows the animator, the rotation smoothing and the air tracing.
        _bulletTimeSpeed = speed;
        _animator.speed = speed;
        InBulletTime = true;
    }

    public void BulletTimeEnd()
    {
        _bulletTimeSpeed = 1;
        _animator.speed = 1;
        InBulletTime = false;
    }

    /// <summary>
    /// die.
    /// player script will handle with combo reset.
    /// </summary>
    public void Die()
    {
        // The behaviour tree and controller are disabled first so nothing drives the body after
        // death.
        GetComponent<BehaviourTreeOwner>().enabled = false;
        GetComponent<CharacterController>().enabled = false;
        CurrentState = EnemyActionState.Dead;
        _animator.SetTrigger(_animIDDie);
        // A cold return (false), unlike the hot return at the end of an attack.
        ReturnToken(false);

        // drop
        Instantiate(_attributes.DropOnDie, DropPosition.position, transform.rotation);
    }

    /// <summary>
    /// end of an attack or other actions...
    /// try it in attack (or not) every time in end of attack or action.
    /// but there might be conditions unexpected.
    /// </summary>
    public void OnEndAttack()
    {
        // Returns the token hot, and re-arms hits for the next swing.
        ReturnToken(true);
        _attackInvalidByDodge = false;
    }

    /// <summary>
    /// recalculate the ideal standoff distance depending on whether the token is held
    /// </summary>
    public void RecalculateIdeaStandOffDistance()
    {
        // Can be reached through GrantToken before Start has run, so the attributes are fetched
        // here if needed.
        if (!_attributes)
        {
            _attributes = GetComponent<EnemyAttributes>();
        }

        if (AggressionToken)
        {
            IdealStandoffDistance = _attributes.StandoffDistanceWithAggression;
        }
        else
        {
            // Non-holders get a jittered distance. For example, 5 with offset 1 gives any value
            // from 4 to 5 to 6 inclusive.
            IdealStandoffDistance = _attributes.StandoffDistanceWithoutAggression +
                                    Random.Range(-_attributes.RandomOffsetForWithoutAggression,
                                        _attributes.RandomOffsetForWithoutAggression);
        }
    }

    /// <summary>
    /// try to grant "token". return true when succeed
    /// </summary>
    public bool GrantToken()
    {
        // A token is never granted twice. Callers read false as already held.
        if (!AggressionToken)
        {
            AggressionToken = true;
            RecalculateIdeaStandOffDistance();
            return true;
        }

        return false;
    }

    /// <summary>
    /// return "token" when dead or... return true when succeed
    /// </summary>
    public bool ReturnToken(bool hot)
    {
        if (AggressionToken)
        {
            AggressionToken = false;
            // Invoked without a null check, so a listener must be attached before a held token
            // comes back. The event fires before the distance is recalculated.
            ReturnTokenDelegate(hot);
            RecalculateIdeaStandOffDistance();
            return true;
        }

        return false;
    }

    public static bool CheckNotDead(GameObject obj)
    {
        // obj must carry an EnemyController.
        return obj.GetComponent<EnemyController>().CurrentState != EnemyActionState.Dead;
    }
}
