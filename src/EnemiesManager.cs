/*
 * Spawns enemy waves, tracks the live enemies and limits how many may attack at once with a shared
 * token pool. Start finds the game mode, registers enemies already in the scene, fills the pool
 * over time and spawns the first wave. Each frame, free tokens go to waiting enemies. Enemies
 * return tokens through ReturnTokenDelegate and report death through OnDieWithSelfDelegate, and a
 * death can start the next wave or the win.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemiesManager : MonoBehaviour
{
    public string GameModeTag;

    [Space(10f)]
    public int TokenPoolSize;
    public float HotTokenCooldown;
    [Space(10f)]
    [SerializeField]
    private int _tokenPool;

    public string EnemyTag;
    [SerializeField]
    private GameMode _gameMode;

    public GameObject EnemyObjectPrefab;
    public Transform EnemySpawnRangeMarker1;
    public Transform EnemySpawnRangeMarker2;

    private int _currentWave;
    public List<int> Waves;

    public int TriggerNextSpawnOnEnemiesRemaining;
    
    public List<EnemyController> EnemyControllers;

    // Start is called before the first frame update
    void Start()
    {
        _gameMode = GameObject.FindWithTag(GameModeTag).GetComponent<GameMode>();

        LoadingEnemies();
        
        // The pool starts empty and fills one token per HotTokenCooldown, so attacks begin one
        // enemy at a time.
        StartCoroutine(GenerateInitToken(TokenPoolSize));
        
        SpawnWave();
    }

    void Update()
    {
        GrantTokens();
    }

    /// <summary>
    /// Each call adds a token at once and then starts a new call after the cooldown. With a pool
    /// size of 3 and a cooldown of 2, tokens arrive at about 0, 2 and 4 seconds.
    /// </summary>
    IEnumerator GenerateInitToken(int remain) {
        if(remain > 0) {
            _tokenPool++;
            remain--;
            yield return new WaitForSeconds(HotTokenCooldown);
            StartCoroutine(GenerateInitToken(remain));
        }
    }

    /// <summary>
    /// Dead enemies and ones already in the list are skipped, so calling this again does not
    /// subscribe an enemy twice.
    /// </summary>
    private void LoadingEnemies() {
        // all enemy targets with enemy tag.
        foreach(GameObject enemy in Targeting.GetAllTargets(EnemyTag)) {
            EnemyController ec = enemy.GetComponent<EnemyController>();
            if(ec.CurrentState != EnemyController.EnemyActionState.Dead && !EnemyControllers.Contains(ec)) {
                EnemyControllers.Add(ec);
                ec.GetComponent<EnemyAttributes>().OnDieWithSelfDelegate += RemoveEnemy;
                ec.ReturnTokenDelegate += ReturnToken;
                ec.RecalculateIdeaStandOffDistance();
            }
        }
    }

    /// <summary>
    /// A hot token comes back only after HotTokenCooldown, which gives a gap between attacks; a
    /// cold token comes back at once.
    /// </summary>
    private void ReturnToken(bool hot) {
        if (hot) {
            StartCoroutine(ReturnHotToken());
        }
        else {
            _tokenPool++;
        }
        
    }

    IEnumerator ReturnHotToken() {
        yield return new WaitForSeconds(HotTokenCooldown);
        _tokenPool++;
    }

    private void GrantTokens() {
        // In screen and ready to attack first
        if(_tokenPool > 0) {
            // Only enemies in Standoff that hold no token are scored. Being on screen adds 1 and a
            // finished attack cooldown adds 2, so ready on screen scores 3, ready off screen 2,
            // and on screen but cooling down 1.
            Dictionary <EnemyController, int> scores = new();
            foreach(EnemyController ec in EnemyControllers) {
                if(!ec.AggressionToken) {
                    if(ec.CurrentState == EnemyController.EnemyActionState.Standoff) {
                        int score = 0;
                        if (ec.InScreen) {
                            score += 1;
                        }
                        if (ec.AttackCoolDownTimer <= 0) {
                            score += 2;
                        }
                        

                        scores.Add(ec, score);
                    }
                }
            }

            // Tokens go to the highest scores first until the pool is empty; enemies left over
            // wait for a later frame.
            foreach (KeyValuePair<EnemyController, int> pair in scores.OrderByDescending(pair => pair.Value)) {
                if(_tokenPool <= 0) {
                    break;
                }
                pair.Key.GrantToken();
                _tokenPool--;
            }
        }
    }


    private void RemoveEnemy(GameObject obj) {
        EnemyController ec = obj.GetComponent<EnemyController>();
        if(ec != null) {
            if(EnemyControllers.Contains(ec)) {
                EnemyControllers.Remove(ec);

                // A token held by a dead enemy goes straight back to the pool, with no cooldown.
                if (ec.AggressionToken) {
                    ec.AggressionToken = false;
                    _tokenPool++;
                }

                StartCoroutine(DestroyDeadBody(obj));
                
                // SpawnWave runs before the win check because it always advances _currentWave.
                // With Waves [3, 5] and a threshold of 0, the first empty field spawns 5 more. The
                // next empty field raises _currentWave to 3, which passes the win check.
                if (EnemyControllers.Count <= TriggerNextSpawnOnEnemiesRemaining) {
                    SpawnWave();
                }
                if(EnemyControllers.Count == 0 && _currentWave >= Waves.Count) {
                    StartCoroutine(GameWinEnd());
                }
            }
        }
    }

    /// <summary>
    /// The body stays in the scene for 3 seconds after death before it is destroyed.
    /// </summary>
    IEnumerator DestroyDeadBody(GameObject obj) {
        yield return new WaitForSeconds(3f);
        Destroy(obj);
    }

    IEnumerator GameWinEnd() {
        yield return new WaitForSeconds(3f);

        // Notice player
        GameObject.FindWithTag("Player").GetComponent<PlayerHUDController>()?.SendNotice("YOU WIN");

        // Game ends.
        _gameMode.GameEnd();
    }

    /// <summary>
    /// Waves holds enemy counts per wave and is read 1-based through _currentWave. Calls after the
    /// last wave only raise the counter.
    /// </summary>
    private void SpawnWave() {
        _currentWave += 1;
        if (_currentWave <= Waves.Count) {
            for (int i = 0; i < Waves[_currentWave - 1]; i++) {
                // Notice
                GameObject.FindWithTag("Player").GetComponent<PlayerHUDController>()?.SendNotice("More Enemies Incoming");

                // Each enemy is placed at a random x and z within the rectangle set by the two
                // markers, at height 0, and is subscribed just like the enemies that were already
                // in the scene.
                float randomX = Random.Range(
                        EnemySpawnRangeMarker1.position.x,
                        EnemySpawnRangeMarker2.position.x);
                float randomZ = Random.Range(
                        EnemySpawnRangeMarker1.position.z,
                        EnemySpawnRangeMarker2.position.z);

                GameObject newEnemy = Instantiate(EnemyObjectPrefab, new Vector3(randomX, 0f, randomZ), transform.rotation);
                EnemyController newEnemyController = newEnemy.GetComponent<EnemyController>();
                EnemyControllers.Add(newEnemyController);
                newEnemy.GetComponent<EnemyAttributes>().OnDieWithSelfDelegate += RemoveEnemy;
                newEnemyController.ReturnTokenDelegate += ReturnToken;
                newEnemyController.RecalculateIdeaStandOffDistance();
            }

        }
        
    }

}
