/*
 * Spawns waves of enemies at random points inside this object's box collider, as children of this
 * object. OnEnemyDeath leaves a body and, when the last enemy dies, reports the wave done and
 * spawns the next wave or fires OnFinish. Update polls once a second as a second way to report an
 * empty wave. When the player dies, ResetEnemies destroys all children and returns to wave 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using UnityEngine.Events;

public class Spawner : MonoBehaviour
{
    [Serializable]
    public class Wave
    {
        [Serializable]
        public class EnemyData
        {
            public Enemy enemy;
            public int amount = 1;
        }
        public List<EnemyData> Enemies;
    }

    BoxCollider2D boxCol;

    public List<Wave> Waves;

    public bool GoThroughAllWaves = true;

    /// <summary>
    /// Seconds until the next poll in Update; it is reset to 1 after each poll.
    /// </summary>
    float checkDone = 1;

    /// <summary>
    /// False while a spawned wave has not yet been reported done; this stops the report from firing
    /// twice.
    /// </summary>
    bool saidDone = true;

    public Action<Spawner> OnWaveFinish;

    public GameObject DeathBody;

    public GameObject DeathBodies;

    public UnityEvent OnWaveDone;

    public UnityEvent OnFinish;

    int waveNumber;

    // Start is called before the first frame update
    void Start()
    {
        waveNumber = 0;
        boxCol = GetComponent<BoxCollider2D>();
        GameManager.Instance.Player.OnDeathAction += ResetEnemies;
    }

    public void SpawnWave(int number) {
        // The collider is disabled while a wave is alive, and ResetEnemies turns it back on.
        boxCol.enabled = false;
        saidDone = false;
        foreach(var enemy in Waves[number].Enemies) {
            for (int i = 0; i < enemy.amount; i++) {
                Vector2 position = Vector2.zero;
                // Random.Range(-size, size) / 2 gives an offset within half the box size of this
                // object's position. For example, a width of 4 gives x between -2 and 2.
                position.x = UnityEngine.Random.Range(-boxCol.size.x, boxCol.size.x) / 2;
                position.y = UnityEngine.Random.Range(-boxCol.size.y, boxCol.size.y) / 2;

                var e = Instantiate(enemy.enemy, transform.position + MyVectors.ToVector3(position), Quaternion.identity, transform);
                e.OnDeath += OnEnemyDeath;
            }
        }
    }

    private void OnDestroy() {
        GameManager.Instance.Player.OnDeathAction -= ResetEnemies;
    }

    public void ResetEnemies() {
        // Iterates backward over the children, from the last index down to 0.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            Destroy(transform.GetChild(i).gameObject);
        }
        waveNumber = 0;
        saidDone = true;
        boxCol.enabled = true;
    }

    void OnEnemyDeath(Enemy enemy) {
        Instantiate(DeathBody, enemy.transform.position, Quaternion.identity, DeathBodies.transform);
        // A child count of one is treated as the dying enemy being the last one left.
        if (transform.childCount == 1) {
            OnWaveFinish?.Invoke(this);
            saidDone = true;
            OnWaveDone.Invoke();
            if (GoThroughAllWaves) {
                // Moves on to the next wave, or fires OnFinish after the last wave.
                waveNumber++;
                if (waveNumber < Waves.Count) {
                    SpawnWave(waveNumber);
                }
                else {
                    OnFinish.Invoke();
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        checkDone -= Time.deltaTime;
        // Checks about once a second whether every child is gone, then reports the wave done once.
        if (!saidDone && checkDone < 0) {
            checkDone = 1;
            if (transform.childCount == 0) {
                OnWaveFinish?.Invoke(this);
                saidDone = true;
                OnWaveDone.Invoke();
            }
        }
    }
}
