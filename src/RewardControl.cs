/*
 * Plays the coin reward effect. Display bursts eight pooled coins outward from this transform, and
 * once all eight bursts finish, MoveToTarget flies them along a curve to a world position. The
 * coins then go back to the pool and the amount is credited through UIControl. _effCnt counts
 * finished tweens in both phases and is reset at the start of each.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using DG.Tweening;

public class RewardControl : MonoSingleton<RewardControl>
{
    //数据
    private int rewardCoins;
    //UI
    private int reward_cnt = 8;
    public Transform Coin;
    public List<GameObject> RewardObjs = new List<GameObject>();
    //函数
    public ObjectPool objectPool;
    void Start()
    {
        objectPool = new ObjectPool(Coin.gameObject, reward_cnt, transform, ObjectPool.PoolBehaviour.GameObject);
    }

    void Update()
    {

    }
    //激发函数
    public bool rewardOver;
    public void Display(Vector3 _topos, int _cnt)
    {
        _effCnt = 0;
        toPos = _topos;
        rewardOver = false;
        // The amount credited is _cnt, but the number of coins shown is always reward_cnt.
        rewardCoins = _cnt;
        RewardObjs.Clear();
        // 360 / 8 places the coins 45 degrees apart. Integer Random.Range(1, 4) returns 1 to 3, so
        // each coin lands 80, 160 or 240 units out.
        float anglestack = 360 / reward_cnt;
        for (int i = 0; i < reward_cnt; i++)
        {
            GameObject go = objectPool.GetObject();
            RewardObjs.Add(go);
            go.transform.localPosition = Vector3.zero;
            Vector3 targetpos = Quaternion.AngleAxis(i * anglestack, Vector3.forward) * Vector3.right * Random.Range(1, 4) * 80;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(go.transform.DOLocalMove(targetpos, 0.3f).SetEase(Ease.OutCubic));
            mySequence.OnComplete(() =>
            {
                RotateOver();
            });
        }
    }
    private int _effCnt;
    public void RotateOver()
    {
        _effCnt++;
        if(_effCnt >= reward_cnt)
        {
            MoveToTarget();
        }
    }
    private Vector3 toPos;
    public void MoveToTarget()
    {
        _effCnt = 0;
        rewardOver = false;
        int power = 4;
        var startPos = Vector3.zero;
        var endPos = transform.InverseTransformPoint(toPos);
        // With power 4 the path has four points: start, end, and two inner points one and two
        // thirds of the way along. The inner points are rotated 30 and 10 degrees, so the path
        // bows to one side before reaching the end.
        var over = (endPos - startPos) / (power - 1);
        var path = new Vector3[power];
        path[0] = startPos;
        path[power - 1] = endPos;
        for (var i = 1; i < power - 1; i++)
        {
            path[i] = startPos + Quaternion.Euler(0, 0, 50 - 20 * i) * (over * i);
        }


        for (int i = 0; i < reward_cnt; i++)
        {
            var go = (RewardObjs.Count == 0)?objectPool.GetObject():RewardObjs[i];

            var param = new TweenParams()
               .SetSpeedBased()
               .SetEase(Ease.Linear)
               .SetDelay(i*0.04f)
               .OnComplete(() =>
               {
                   ObjectPool.ReturnObjectToPool(go);
                   _effCnt++;
                   if (_effCnt >= reward_cnt)
                   {
                       MonoSingleton<UIControl>.Instance.RefreshCoins(1, rewardCoins);
                       rewardOver = true;
                   }
               });

            // The tweens are speed-based at 2000 units per second and staggered 0.04 s per coin;
            // the last coin to land credits rewardCoins and sets rewardOver.
            go.transform.DOLocalPath(path, 2000, PathType.CatmullRom, PathMode.TopDown2D, 10)
            .SetAs(param);
        }
    }
}
