/*
 * A physics piece in a merge game. When two Units of equal value touch, the contact is queued and
 * handled in Update, one per frame. The surviving piece doubles its value, adds the new value to
 * the score and hops up, with a scale pulse near the top of the hop, while the other piece is
 * hidden back into GameObjPool2. After MoveForward launches a piece, it is armed one second later
 * to call GameOverAction if its z plus its parent's z falls below 3.6.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Unit : MonoBehaviour
{
    //数值
    private int value = 2;

    public int UnitID
    {
        get { return id;}
        set { id = value;}
    }
    private int id;
    private float lastVoi;
    void Update()
    {
        if (checkDead)
        {
            // This fires at most once per arming, because checkDead is cleared right away.
            if (transform.localPosition.z + transform.parent.localPosition.z < 3.6f)
            {
                checkDead = false;
                MonoSingleton<GameControl>.Instance.GameOverAction();
            }
        }
        //buffer
        if (isForceing && rigidbody.velocity.y < 0.02)
        {
            // isForceing is set one frame after the upward impulse. Once vertical velocity drops
            // below 0.02, near the top of the hop, the scale pulses to 1.36 and back to 1.
            Sequence s = DOTween.Sequence();
            s.Append(transform.DOScale(1.36f, 0.15f));
            s.Append(transform.DOScale(1, 0.18f));
            isForceing = false;
        }

        // After a merge, isVaild stays false until delaySetVaild runs 0.8 s later, so new contacts
        // wait in connectList.
        if (!isVaild)
        {
            return;
        }
        if (connectList.Count == 0)
        {
            return;
        }
        if (!connectList[0].IsIDVaild())
        {
            connectList.RemoveAt(0);
            return;
        }
        if (!connectList[0].IsVaild())
        {
            connectList.RemoveAt(0);
            return;
        }
        CollisionAction(connectList[0]);
        connectList.RemoveAt(0);
    }

    //生成
    public void SetData(int val)
    {
        MonoSingleton<GameControl>.Instance.SetSkin(gameObject, val);
        rigidbody.isKinematic = false;
        value = val;
        Invoke("delaySetVaild", 0.8f);
    }
    public void SetBomb()
    {

    }
    private void delaySetVaild()
    {
        isVaild = true;
    }
    public void Hide()
    {
        // A value of 0 makes OnCollisionEnter ignore this piece while it sits in the pool.
        value = 0;
        UnitID = 0;
        isVaild = true;
        checkDead = false;
        connectList.Clear();
        rigidbody.isKinematic = true;
        SimpleSingleton<GameObjPool2>.Instance.Store("Unit", gameObject);
    }

    private int upPower = 7;
    public void MoveForward(float power)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        rigidbody.AddForce(Vector3.forward * power, ForceMode.Impulse);
        StartCoroutine(delayCheckDead());
    }
    private bool checkDead;
    IEnumerator delayCheckDead()
    {
        yield return new WaitForSeconds(1f);
        checkDead = true;
    }

    public void delayAddForce()
	{
        rigidbody.AddForce(Vector3.up * upPower, ForceMode.Impulse);
        StartCoroutine(delayGetVelocity());
    }
    public Rigidbody rigidbody;
    private bool isForceing;

    IEnumerator delayGetVelocity()
    {
        // Waiting one frame lets the physics step apply the impulse before the velocity is read;
        // only a rise faster than 0.03 sets isForceing.
        yield return null;
        isForceing = rigidbody.velocity.y > 0.03f;
    }

    //碰撞

    List<UnitAbout> connectList = new List<UnitAbout>();
    public bool isVaild = true;
    public void CollisionAction(UnitAbout ua)
    {
        if(MonoSingleton<GameControl>.Instance.isRealGameOver)
		{
            return;
		}
        MonoSingleton<GameControl>.Instance.PlayClip();
        // Two 8s merge into one 16 and add 16 to the score.
        MonoSingleton<UIControl2>.Instance.RefreshScore(value*2);
        ua.unit.Hide();
        isVaild = false;
        SetData(value*2);
        Invoke("delayAddForce", 0.01f);
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (value == 0)
        {
            return;
        }
        if (!collision.gameObject.CompareTag("unit"))
        {
            return;
        }
        Unit u2 = collision.gameObject.GetComponent<Unit>();
        if (u2 == null || u2.value==0 ||u2.value != this.value)
        {
            return;
        }
        // Only tagged units with the same nonzero value are queued, and OnCollisionExit removes
        // the entry if the pieces separate before Update handles it.
        connectList.Add(new UnitAbout(u2.id,u2));
    }
    private void OnCollisionExit(Collision collision)
    {
        if (!collision.gameObject.CompareTag("unit"))
        {
            return;
        }
        Unit tarUnit = collision.gameObject.GetComponent<Unit>();
        if (tarUnit == null)
        {
            return;
        }
        UnitAbout found = connectList.Find((UnitAbout element) =>
          {
              return element.unit == tarUnit;
          }
        );
        if(found != null)
        {
            connectList.Remove(found);
        }
    }

    //光效
    public Transform lightTran;
}
