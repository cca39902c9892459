/*
 * Builds the groups of enemies for a battle and hands them out over time, taking Enemy objects
 * from EnemyPool. Init gives each entry of the static group table a score, and it must run before
 * any group is built, because the fill loops keep drawing enemies until a score budget is spent.
 * In fixed mode, SetStageEnemy queues one precomputed group per generation interval, and
 * GetEnemy(float) dequeues one each time the game timer reaches the next due time. In AI mode,
 * SetStageEnemyAI only resets the clock, and GetEnemyRandom rolls a fresh group on each due tick.
 * Both modes share the timing fields that Reset sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpwan
{
    /// <summary>
    /// Makes Init run its scoring pass once per process; later calls return at once.
    /// </summary>
    static bool _isInit = false;

    /// <summary>
    /// Seconds between generation ticks; taken from the stage in Reset and changed by Hard mode or
    /// by GetEnemyRandom's time bands.
    /// </summary>
    static float _genTime = 0f;
    /// <summary>
    /// Game time at which the next group is due; it starts at 0, so the first call after a reset
    /// always produces a group.
    /// </summary>
    static float _totalGenTime = 0f;
    
    /// <summary>
    /// Tick counters for AI mode; Reset does not clear them, so their phase carries over from one
    /// stage to the next.
    /// </summary>
    static int _spCountAI = 0;
    static int _bossCountAI = 0;

    /// <summary>
    /// Precomputed groups for fixed mode, one list per tick, dequeued in order by GetEnemy(float).
    /// </summary>
    static Queue<List<ENEMY_INFO>> _spawnList = new Queue<List<ENEMY_INFO>>(200);

    /// <summary>
    /// 일반, 1 특수 몹 그룹 조합해서 한번에 내보내는가...?
    /// </summary>
    static ENEMY_INFO[][] _enemyInfo = new ENEMY_INFO[][]
    {
        new ENEMY_INFO[]{// no. 1
            new ENEMY_INFO()
            {
                // Each inner array is one pool; callers pick a pool by zero-based index (the entry
                // marked no. 1 is pool 0) and then pick a random member of it.
                EnemyType = ENEMY_TYPE.Footman, 
                PatternLev=1, 
                Hp=10, 
                ForwardingSpeed = 0.04f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.02f
            }
        },
        new ENEMY_INFO[]{// no. 2
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Footman, 
                PatternLev = 2, 
                Hp = 15, 
                ForwardingSpeed = 0.04f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.02f
            }
        },
        new ENEMY_INFO[]{// no. 3
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Ninja, 
                PatternLev=1, 
                Hp=10, 
                ForwardingSpeed = 0.1f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.05f
            }
        },
        new ENEMY_INFO[]{// no. 4
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Footman, 
                PatternLev=2, 
                Hp=15, 
                ForwardingSpeed = 0.04f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.02f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Ninja, 
                PatternLev=1, 
                Hp=10, 
                ForwardingSpeed = 0.1f, 
                SettingUpSpeed = 0.4f, 
                ClimbingSpeed = 0.05f
            }
        },
        new ENEMY_INFO[]{// no. 5
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Changer, 
                PatternLev = 2, 
                Hp = 30, 
                ForwardingSpeed = 0.03f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            }
        },
        new ENEMY_INFO[]{// no. 6
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Parachute, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.05f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.025f, 
                FlyingSpeed = 2f
            }
        },
        new ENEMY_INFO[]{// no. 7
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Changer, 
                PatternLev = 2, 
                Hp = 30, 
                ForwardingSpeed = 0.03f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Parachute, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.05f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.025f, 
                FlyingSpeed = 2f
            }
        },
        new ENEMY_INFO[]{// no. 8
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Changer, 
                PatternLev = 2, 
                Hp = 20, 
                ForwardingSpeed = 0.03f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            }
        },
        new ENEMY_INFO[]{// no. 9
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Engineer, 
                PatternLev = 1, 
                Hp = 10, 
                ForwardingSpeed = 0.065f, 
                SettingUpSpeed = 1f, 
                ClimbingSpeed = 0.03f
            }
        },
        new ENEMY_INFO[]{// no. 10
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Changer, 
                PatternLev = 2, 
                Hp = 20, 
                ForwardingSpeed = 0.03f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Engineer, 
                PatternLev = 1, 
                Hp = 10, 
                ForwardingSpeed = 0.065f, 
                SettingUpSpeed = 1f, 
                ClimbingSpeed = 0.03f
            }
        },
        new ENEMY_INFO[]{// no. 11
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Scaler, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.0275f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            }
        },
        new ENEMY_INFO[]{// no. 12
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Ink, 
                PatternLev = 4, 
                Hp = 10, 
                ForwardingSpeed = 0.055f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.025f
            }
        },
        new ENEMY_INFO[]{// no. 13
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Scaler, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.0275f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Ink, 
                PatternLev = 4, 
                Hp = 10, 
                ForwardingSpeed = 0.055f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.025f
            }
        },
        new ENEMY_INFO[]{// no. 14
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Rocket, 
                PatternLev = 2, 
                Hp = 15, 
                ForwardingSpeed = 0.05f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.02f, 
                FlyingSpeed = 0.5f
            }
        },
        new ENEMY_INFO[]{// no. 15
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Changer, 
                PatternLev = 2, 
                Hp = 20, 
                ForwardingSpeed = 0.03f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Ink, 
                PatternLev = 4, 
                Hp = 10, 
                ForwardingSpeed = 0.055f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.025f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Rocket, 
                PatternLev = 2, 
                Hp = 15, 
                ForwardingSpeed = 0.05f, 
                SettingUpSpeed = 0.2f, 
                ClimbingSpeed = 0.02f, 
                FlyingSpeed = 0.5f
            }
        },
        new ENEMY_INFO[]{// no. 16
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Stealth, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.0275f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            }
        },
        new ENEMY_INFO[]{// no. 17
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Mine, 
                PatternLev = 4, 
                Hp = 15, 
                ForwardingSpeed = 0.04f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.02f
            }
        },
        new ENEMY_INFO[]{// no. 18
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Stealth, 
                PatternLev = 3, 
                Hp = 20, 
                ForwardingSpeed = 0.0275f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.015f
            },
            new ENEMY_INFO()
            {
                EnemyType = ENEMY_TYPE.Mine, 
                PatternLev = 4, 
                Hp = 15, 
                ForwardingSpeed = 0.04f, 
                SettingUpSpeed = 0.3f, 
                ClimbingSpeed = 0.02f
            }
        }
    };

    /// <summary>
    /// 일반, 1 특수 몹 그룹
    /// </summary>
    public static ENEMY_INFO[][] EnemyInfos
    {
        get { return _enemyInfo; }
    }

    /// <summary>
    /// AI 보스.
    /// </summary>
    static ENEMY_INFO[] _bossInfo = new ENEMY_INFO[]
    {
        new ENEMY_INFO // no. 1
        { 
            // Boss entries are picked by BossPoolNo or by the boss index in GetEnemyRandom. Init
            // never sets their Score, which stays 0, and bosses are added outside the budget
            // loops.
            EnemyType = ENEMY_TYPE.Rotator,
            PatternLev = 5, 
            Hp = 70, 
            ForwardingSpeed = 0.02f, 
            SettingUpSpeed = 0.5f, 
            ClimbingSpeed = 0.01f,
        },
        new ENEMY_INFO // no. 2
        {  
            EnemyType = ENEMY_TYPE.RotateDivision, 
            PatternLev = 5, 
            Hp = 30, 
            ForwardingSpeed = 0.02f, 
            SettingUpSpeed = 0.5f, 
            ClimbingSpeed = 0.01f, 
            DivideLevel = 1,
        },
        new ENEMY_INFO // no. 3
        { 
            EnemyType = ENEMY_TYPE.RotateDivideChanger, 
            PatternLev = 5, 
            Hp = 15, 
            ForwardingSpeed = 0.02f, 
            SettingUpSpeed = 0.5f, 
            ClimbingSpeed = 0.01f, 
            DivideLevel = 2,
        }
    };

    /// <summary>
    /// AI보스
    /// </summary>
    public static ENEMY_INFO[] BossInfos
    {
        get { return _bossInfo; }
    }


    /// <summary>
    /// ENEMY_INFO is a value type, so lists and locals hold copies. Init writes Score through the
    /// array element itself, which does change the table entry.
    /// </summary>
    public struct ENEMY_INFO
    {
        public ENEMY_TYPE EnemyType;
        public int PatternLev;
        public int DivideLevel;
        public int Hp;
        public float StartingPoint;
        public float FlyingSpeed;
        public float ForwardingSpeed;
        public float SettingUpSpeed;
        public float ClimbingSpeed;

        /// <summary>
        /// Cost of one enemy, set by Init from PatternLev and Hp and subtracted from a group's
        /// budget when the enemy is added.
        /// </summary>
        public float Score;
    }

    /// <summary>
    /// [AI일 때] 한번만 초기화한다.
    /// </summary>
    public static void Init()
    {
        // The flag is set before the loop runs, so a second call never scores the table twice.
        if (_isInit) return;
        _isInit = true;

        for (int i = 0; i < _enemyInfo.Length; i++)
        {
            for (int j = 0; j < _enemyInfo[i].Length; j++)
            {
                // Maps PatternLev to a base score; levels 0 to 7 have fixed values.
                float patternScore = 0;
                switch (_enemyInfo[i][j].PatternLev)
                {
                    case 0:
                        patternScore = 0.5f;
                        break;
                    case 1:
                        patternScore = 1f;
                        break;
                    case 2:
                        patternScore = 1.5f;
                        break;
                    case 3:
                        patternScore = 3f;
                        break;
                    case 4:
                        patternScore = 3.5f;
                        break;
                    case 5:
                        patternScore = 4f;
                        break;
                    case 6:
                        patternScore = 5f;
                        break;
                    case 7:
                        patternScore = 5.5f;
                        break;
                    // Levels outside 0 to 7 are still scored, at 5, and the bad level is logged.
                    default:
                        patternScore = 5f;
                        Debug.Log("Pattern Init Err : " + _enemyInfo[i][j].PatternLev);
                        break;
                }
                // Example: Hp 30 gives 3.0; for a Changer that becomes 3.6, and for a Parachute
                // with Hp 20 it becomes 2 * 0.7 = 1.4. Types with no case here keep the plain
                // Hp/10.
                float hpScore = _enemyInfo[i][j].Hp / 10f;

                switch (_enemyInfo[i][j].EnemyType)
                {
                    case ENEMY_TYPE.Changer:
                    case ENEMY_TYPE.Engineer:
                        hpScore *= 1.2f;
                        break;
                    case ENEMY_TYPE.Scaler:
                    case ENEMY_TYPE.Rocket:
                        hpScore *= 1.1f;
                        break;
                    case ENEMY_TYPE.Mine:
                        hpScore *= 0.8f;
                        break;
                    case ENEMY_TYPE.Ink:
                        hpScore *= 0.8f;
                        break;
                    case ENEMY_TYPE.Parachute:
                        hpScore *= 0.7f;
                        break;
                }

                // Examples: Footman (level 1, Hp 10) scores 1 + 1 = 2; Changer (level 2, Hp 30)
                // scores 1.5 + 3.6 = 5.1; Ink (level 4, Hp 10) scores 3.5 + 0.8 = 4.3.
                _enemyInfo[i][j].Score = patternScore + hpScore;
            }
        }
    }

    /// <summary>
    /// 새로운 스테이지 를 위해서 리셋.
    /// </summary>
    /// <param name="stageInfo"></param>
    static void Reset(STAGEINFO stageInfo)
    {
        // The interval is copied from the stage; GetEnemyRandom may overwrite it later on each
        // tick.
        _genTime = stageInfo.GenTime;

        _totalGenTime = 0f;

        // Drops any groups left from a previous stage, so a stale schedule never leaks into the
        // new one.
        _spawnList.Clear();
    }

    /// <summary>
    /// FIX는 모드일 때 스테이지의 몬스터 정보를 넣는다.
    /// </summary>
    /// <param name="stageInfo"></param>
    public static void SetStageEnemy(STAGEINFO stageInfo, LEVEL_DIFFICULTY difficulty)
    {
        // Reset runs before the stage 16 check, so that stage ends up with an empty queue and a
        // reset clock, and GetEnemy(float) then returns only null.
        Reset(stageInfo);
        if (stageInfo.No == 16) return;

        if (difficulty == LEVEL_DIFFICULTY.Hard)
        {
            // Hard mode shortens the interval by 0.2 s before len and timeline are computed, which
            // gives more groups. For example, PlayTime 60 with GenTime 2.2 becomes 2.0, and the
            // slot count rises from 28 to 31.
            stageInfo.GenTime -= 0.2f;
            _genTime = stageInfo.GenTime;
        }

        // 총 만들 enemy 리스트 수
        int len = (int)(stageInfo.PlayTime / stageInfo.GenTime) + 1;

        // wave가 발생 할 시기를 (wave 발생 시간 / enemy의 생성시간) - 1 로 역 계산하여 inplay 에서 어느 프레임에 발생 시킬지 계산
        int[] timeline = new int[stageInfo.WaveGenTime.Length];
        for (int i = 0; i < timeline.Length; i++)
        {
            // Converts each wave time into a slot index. Example: a wave at 20 s with GenTime 2
            // lands in slot 20 / 2 - 1 = 9.
            timeline[i] = (int)(stageInfo.WaveGenTime[i] / stageInfo.GenTime) - 1;
        }

        // 전체 len과 같은 List 만들기
        List<List<ENEMY_INFO>> spawns = new List<List<ENEMY_INFO>>();
        // Example: PlayTime 60 and GenTime 2 give len = 30 + 1 = 31 slots, one group per tick.
        for (int i = 0; i < len; i++)
        {
            List<ENEMY_INFO> enemylist = new List<ENEMY_INFO>();

            float enemyScore = stageInfo.EnemyScore;

            // Every odd slot (1, 3, 5 ...) gets one random special enemy first, and its score
            // comes out of the slot's budget.
            if (i % 2 > 0)
            {
                int randomIndex = Random.Range(0, _enemyInfo[stageInfo.SpecialPoolNo].Length);
                ENEMY_INFO einfo = _enemyInfo[stageInfo.SpecialPoolNo][randomIndex];
                enemylist.Add(einfo);
                enemyScore -= einfo.Score;
            }

            // Adds random basic enemies until the budget reaches zero or below, so the last one
            // may overshoot. Example: budget 5 with Footmen of score 2 goes 5, 3, 1, -1, which
            // gives three Footmen. This ends only if the pool's scores are positive, which Init
            // provides.
            while (enemyScore > 0)
            {
                int randomIndex = Random.Range(0, _enemyInfo[stageInfo.BasicPoolNo].Length);
                ENEMY_INFO einfo = _enemyInfo[stageInfo.BasicPoolNo][randomIndex];
                enemylist.Add(einfo);
                enemyScore -= einfo.Score;
            }

            spawns.Add(enemylist);
        }

        // Each wave time receives every WaveCount entry, so with two wave times and two counts,
        // four batches are added.
        for (int i = 0; i < timeline.Length; i++)
        {
            for (int j = 0; j < stageInfo.WaveCount.Length; j++)
            {
                int count = stageInfo.WaveCount[j];
                if (count < 3 && difficulty == LEVEL_DIFFICULTY.Hard)
                    count++;
                // Mathf.RoundToInt rounds halves to even. Count 4 gives 1.2 → 1 basic and 3
                // special; count 5 gives 1.5 → 2 basic; count 3 gives 0.9 → 1 basic.
                int thisWaveMaxBasic = Mathf.RoundToInt(count * 0.3f);
                int poolNo = 0;

                for (int o = 0; o < count; o++)
                {

                    if (o < thisWaveMaxBasic)
                    {
                        poolNo = stageInfo.BasicPoolNo;
                    }
                    else
                    {
                        poolNo = stageInfo.SpecialPoolNo;
                    }

                    int randomIndex = Random.Range(0, _enemyInfo[poolNo].Length);
                    ENEMY_INFO einfo = _enemyInfo[poolNo][randomIndex];
                    // Wave enemies are spread one per slot starting at the wave's slot, so
                    // timeline[i] + count - 1 must stay below len. A wave timed too close to the
                    // end would index past the list.
                    spawns[timeline[i] + o].Add(einfo);
                }
            }
        }

        // A BossPoolNo of -1 or less means no boss; otherwise the boss joins the final slot on top
        // of that slot's normal enemies.
        if (stageInfo.BossPoolNo > -1)
        {
            ENEMY_INFO boss = _bossInfo[stageInfo.BossPoolNo];
            spawns[len - 1].Add(boss);

            if (difficulty == LEVEL_DIFFICULTY.Hard)
            {
                // Hard mode adds the same boss info a second time, which spawns two bosses.
                spawns[len - 1].Add(boss);
            }
        }
        // Slots are queued in time order, so each later dequeue gets the next tick's group.
        for (int i = 0; i < len; i++)
        {
            _spawnList.Enqueue(spawns[i]);
        }
    }

    /// <summary>
    /// Get enemy list.
    /// </summary>
    public static List<Enemy> GetEnemy(ENEMY_INFO enemyInfo, int count)
    {
        // Pops count enemies from the pool and sets each one up with the same info; a count of 0
        // gives an empty list.
        List<Enemy> enemyList = new List<Enemy>(count);

        for (int i = 0; i < count; i++)
        {
            Enemy e = EnemyPool.Pop();
            e.Setup(enemyInfo);
            enemyList.Add(e);
        }

        return enemyList;
    }

    /// <summary>
    /// Check now time and Get enemy list.
    /// by time
    /// </summary>
    /// <param name="gameTimer"></param>
    public static List<Enemy> GetEnemy(float gameTimer)
    {
        // Returns null until the timer reaches the due time, so the caller can poll every frame.
        if (gameTimer < _totalGenTime) return null;

        // The due time advances before the empty-queue check, so ticks keep moving even after the
        // schedule runs out.
        _totalGenTime += _genTime;

        // Once every slot has been dequeued, each later tick returns null.
        if (_spawnList.Count < 1) return null;

        List<ENEMY_INFO> info = _spawnList.Dequeue();
        List<Enemy> enemyList = new List<Enemy>(info.Count);

        for (int i = 0; i < info.Count; i++)
        {
            Enemy e = EnemyPool.Pop();
            e.Setup(info[i]);
            enemyList.Add(e);
        }

        return enemyList;
    }

    /// <summary>
    /// AI mode keeps no precomputed queue; Reset only sets the interval and clears the clock, and
    /// GetEnemyRandom builds each group as it goes.
    /// </summary>
    public static void SetStageEnemyAI(STAGEINFO stageInfo)
    {
        Reset(stageInfo);
    }
    /// <summary>
    /// Check now time and Get enemy list.
    /// by time
    /// </summary>
    /// <param name="gameTimer"></param>
    public static List<Enemy> GetEnemyRandom(int themeNo, float gameTimer, bool isWaveOn)
    {
        // Same gating as GetEnemy(float): returns null before the due time. The interval chosen
        // below sets the following due time.
        if (gameTimer < _totalGenTime) return null;

        // enemycount is the score budget for basic enemies (3, 4 or 5 by band). bossstep is how
        // many boss-eligible ticks are skipped between bosses.
        int step = 0;
        float enemycount = 3;
        int bossstep = 0;
        // Time bands: as the timer grows, the interval shrinks from 2.8 s to 2.2 s and the budget
        // alternates between 3 and 4, reaching 5 after 260 s.
        if(gameTimer < 20)
        {
            step = 0;
            _genTime = 2.8f;
        }
        else if (gameTimer < 40)
        {
            step = 1;
            _genTime = 2.8f;
            enemycount = 4f;
        }
        else if (gameTimer < 60)
        {
            step = 2;
            _genTime = 2.6f;
        }
        else if (gameTimer < 85)
        {
            step = 3;
            _genTime = 2.6f;
            enemycount = 4f;
        }
        else if (gameTimer < 110)
        {
            step = 4;
            _genTime = 2.5f;
        }
        else if (gameTimer < 140)
        {
            step = 5;
            _genTime = 2.5f;
            enemycount = 4f;
            bossstep = 5;
        }
        else if (gameTimer < 175)
        {
            step = 6;
            _genTime = 2.4f;
            bossstep = 5;
        }
        else if (gameTimer < 215)
        {
            // From 175 s on, the step stays 6, but the interval keeps falling and bossstep drops
            // from 5 to 3, so bosses come more often.
            step = 6;
            _genTime = 2.4f;
            enemycount = 4f;
            bossstep = 4;
        }
        else if (gameTimer < 260)
        {
            step = 6;
            _genTime = 2.3f;
            bossstep = 4;
        }
        else
        {
            step = 6;
            _genTime = 2.2f;
            enemycount = 5;
            bossstep = 3;
        }

        // The interval for the next due time is the one chosen for the current band, taken before
        // the pools are picked.
        _totalGenTime += _genTime;

        // Themes other than 1 to 3 keep these defaults: basic and special both use pool 0, and
        // there is no boss.
        int basicPoolNo = 0;
        int specialPoolNo = 0;
        int bossPoolNo = -1;

        if (themeNo == 1)
        {
            if (step == 0)
            {
                basicPoolNo = 0;
                specialPoolNo = 1;
            }
            else if (step == 1)
            {
                basicPoolNo = 1;
                specialPoolNo = 2;
            }
            else if (step == 2)
            {
                basicPoolNo = 3;
                // Integer Random.Range excludes its maximum, so this picks pool 4 or 5 (and 10 or
                // 11, and 15 or 16, in the other themes).
                specialPoolNo = UnityEngine.Random.Range(4, 6);
            }
            else if (step == 3)
            {
                basicPoolNo = 3;
                specialPoolNo = 6;
            }
            else if (step == 4)
            {
                basicPoolNo = 3;
                specialPoolNo = 6;
            }
            else if (step == 5)
            {
                basicPoolNo = 3;
                specialPoolNo = 6;
                bossPoolNo= 0;
            }
            else
            {
                basicPoolNo = 3;
                specialPoolNo = 6;
                bossPoolNo = 0;
            }
        }
        else if(themeNo == 2)
        {
            if (step == 0)
            {
                basicPoolNo = 7;
                specialPoolNo = 8;
            }
            else if (step == 1)
            {
                basicPoolNo = 8;
                specialPoolNo = 9;
            }
            else if (step == 2)
            {
                basicPoolNo = 9;
                specialPoolNo = UnityEngine.Random.Range(10, 12);
            }
            else if (step == 3)
            {
                basicPoolNo = 9;
                specialPoolNo = 12;
            }
            else if (step == 4)
            {
                basicPoolNo = 9;
                specialPoolNo = 12;
            }
            else if (step == 5)
            {
                basicPoolNo = 9;
                specialPoolNo = 12;
                bossPoolNo = 0;
            }
            else
            {
                basicPoolNo = 9;
                specialPoolNo = 12;
                bossPoolNo = 1;
            }
        }
        else if (themeNo == 3)
        {
            if (step == 0)
            {
                basicPoolNo = 7;
                specialPoolNo = 13;
            }
            else if (step == 1)
            {
                basicPoolNo = 12;
                specialPoolNo = 13;
            }
            else if (step == 2)
            {
                basicPoolNo = 14;
                specialPoolNo = UnityEngine.Random.Range(15, 17);
            }
            else if (step == 3)
            {
                basicPoolNo = 14;
                specialPoolNo = 17;
            }
            else if (step == 4)
            {
                basicPoolNo = 14;
                specialPoolNo = 17;
            }
            else if (step == 5)
            {
                basicPoolNo = 14;
                specialPoolNo = 17;
                bossPoolNo = 0;
            }
            else
            {
                basicPoolNo = 14;
                specialPoolNo = 17;
                bossPoolNo = 2;
            }
        }

        List<Enemy> enemyList = new List<Enemy>();
        // The counter passes 1 on every second call, so one special enemy comes every other tick,
        // and its score comes out of the budget.
        if(++_spCountAI > 1)
        {
            int randomIndex = Random.Range(0, _enemyInfo[specialPoolNo].Length);
            ENEMY_INFO einfo = _enemyInfo[specialPoolNo][randomIndex];
            Enemy e = EnemyPool.Pop();
            e.Setup(einfo);
            enemyList.Add(e);
            enemycount -= einfo.Score;
            _spCountAI = 0;
        }

        // Same overshooting fill as in SetStageEnemy. Example: budget 3 with basic enemies of
        // score 2 gives two enemies (3, 1, -1).
        while (enemycount > 0)
        {
            int randomIndex = Random.Range(0, _enemyInfo[basicPoolNo].Length);
            ENEMY_INFO einfo = _enemyInfo[basicPoolNo][randomIndex];
            Enemy e = EnemyPool.Pop();
            e.Setup(einfo);
            enemyList.Add(e);
            enemycount -= einfo.Score;
        }

        if (bossPoolNo > -1)
        {
            // The counter must exceed bossstep, so with bossstep 5 a boss comes on every sixth
            // boss-eligible tick. The counter only advances while a boss pool is active.
            if (++_bossCountAI > bossstep)
            {
                ENEMY_INFO boss = _bossInfo[bossPoolNo];
                Enemy e = EnemyPool.Pop();
                e.Setup(boss);
                enemyList.Add(e);
                _bossCountAI = 0;
            }
        }

        if (isWaveOn)
        {
            int thisWaveMaxBasic = 5;
            // RoundToInt(5 / 3f) = RoundToInt(1.67) = 2, so each wave adds 2 basic and 3 special
            // enemies on top of the normal group, with no budget check.
            int thisWaveBasicCount = Mathf.RoundToInt(thisWaveMaxBasic / 3f);
            int poolNo = 0;

            for(int o=0; o<thisWaveMaxBasic; o++)
            {

                if (o < thisWaveBasicCount)
                {
                    poolNo = basicPoolNo;
                }
                else
                {
                    poolNo = specialPoolNo;
                }

                int randomIndex = Random.Range(0, _enemyInfo[poolNo].Length);
                ENEMY_INFO einfo = _enemyInfo[poolNo][randomIndex];
                Enemy e = EnemyPool.Pop();
                e.Setup(einfo);
                enemyList.Add(e);
            }
        }
        return enemyList;
    }

    /// <summary>
    /// For the current stage, asks Enemy.GetModel for the type of each member of its basic and
    /// special pools and for its boss, if it has one.
    /// </summary>
    public static void Preloading()
    {
        if (_spawnList == null)
        {
            return;
        }

        // Reads the stage from BattleScene.Logic, so that stage must be set before this runs.
        STAGEINFO stageInfo = BattleScene.Logic._StageInfo;

        ENEMY_INFO[] basic = _enemyInfo[stageInfo.BasicPoolNo];
        ENEMY_INFO[] special = _enemyInfo[stageInfo.SpecialPoolNo];

        for(int i=0; i<basic.Length; i++)
        {
            Enemy.GetModel(basic[i].EnemyType, true);
        }

        for (int i = 0; i < special.Length; i++)
        {
            Enemy.GetModel(special[i].EnemyType, true);
        }

        if (stageInfo.BossPoolNo > -1)
        {
            Enemy.GetModel(_bossInfo[stageInfo.BossPoolNo].EnemyType, true);
        }
    }
}
