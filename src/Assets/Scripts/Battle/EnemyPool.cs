/*
 * Keeps a static stack of inactive Enemy objects, all parented under one host object. Push and Pop
 * both run Init first, and the first Init creates the host and fills the stack with 50 enemies.
 * Pop adds five new enemies when the stack is empty, and Push returns an enemy for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyPool : MonoBehaviour
{
    static EnemyPool _enemyPool;
    static GameObject _poolObject = null;

    static Stack<Enemy> _enemyList;

    public static void Init()
    {
        // Unity's object-to-bool test is false for a destroyed component, so a destroyed host
        // leads to a new host and a new 50-enemy stack.
        if(_enemyPool) return;
        _poolObject = new GameObject("enemy_pool");
        _enemyPool = _poolObject.AddComponent<EnemyPool>();

        Create();
    }

    public static void Push(Enemy enemy)
    {
        Init();
        if (enemy == null) return;

        _enemyList.Push(enemy);
    }

    public static Enemy Pop()
    {
        Init();

        if (_enemyList.Count < 1)
        {
            for (int i = 0; i < 5; i++)
            {
                _enemyList.Push(CreateEnemy());
            }
        }

        return _enemyList.Pop();
    }

    /// <summary>
    /// 새로 생성 하기입니다.
    /// </summary>
    static Enemy CreateEnemy()
    {
        GameObject obj = Loader.LoadPrefab("enemies/enemy", false);
        obj.transform.parent = _poolObject.transform;
        obj.SetActive(false);

        Enemy eScript =  obj.AddComponent<Enemy>();
        eScript.Initialise();
        return eScript;
    }

    static void Create()
    {
        if (_enemyList != null) _enemyList.Clear();
        _enemyList = new Stack<Enemy>(50);

        for (int i = 0; i < 50; i++)
        {
            _enemyList.Push(CreateEnemy());
        }
    }
}
