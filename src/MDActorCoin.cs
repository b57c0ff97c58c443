/*
 * Moves a thrown coin or bomb along a parabola starting from speedStart, and removes it once it
 * falls below y 0. When it touches an actor whose MDHeroBonus is unfinished, a coin pays money
 * scaled by the player's stars and a bomb calls HitBomb. An effect then plays and the object is
 * destroyed.
 */
using UnityEngine;

public class MDActorCoin : MonoBehaviour 
{
    //物体在一定初速度下，按照抛物线运动

    [System.Serializable]
    public enum COIN_TYPE
    {
       coin,
       bomb
    }

    public COIN_TYPE eCoinType;
    public int money;

    //炸弹，金币的初速度的方向

    public Vector3 speedStart;

    Vector3 _currentPos;

    public SpriteRenderer spriteCoin;
    public MDFX.FX_TYPE deadFX;
   

    Vector3 _currentSpeed;
  
    void Start () {
        _currentSpeed = speedStart;
        _currentPos = transform.position;
 
    }

    void Update()
    {
        UpdatePosition();
        UpdateFinish();
    }

    void UpdatePosition()
    {
        float lastSpeedY = _currentSpeed.y;
        // Gravity of 3 per second is taken off the vertical speed using game time, while the
        // position step uses Time.deltaTime.
        _currentSpeed.y -= 3 * MDGameManager.deltaTimeGame;
        _currentPos = transform.position + _currentSpeed * Time.deltaTime;
        // At the top of the arc, when vertical speed turns from positive to zero or below, z is
        // reset to 0.
        if (lastSpeedY > 0f && _currentSpeed.y <= 0f)
        {
            _currentPos.z = 0f;
        }
        transform.position = _currentPos;
    }

    void UpdateFinish()
    {
        if (transform.position.y < 0f)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Coin OnTriggerEnter");
        MDActor actor = MDHelper.GetCollisionActor(other.gameObject);
        if (actor != null)
        {
            MDHeroBonus bonus = actor.GetComponent<MDHeroBonus>();
            if (bonus != null && !bonus.IsFinished())
            {
                if (eCoinType == COIN_TYPE.coin)
                {
                    int starCount = MDHelper.GetPlayer().Stars / 20;
                    // Integer maths: 45 stars give starCount 2, so money 10 pays 10 × 4 / 2 = 20;
                    // below 20 stars the payout equals money.
                    int realMoney = money * (2 + starCount) / 2;
                    bonus.AddMoney(realMoney);

                }
                else
                {
                    bonus.HitBomb(money);
                }
                MDHelper.GetFXManager().ActiveFX(deadFX , transform.position , 0 , string.Empty, gameObject.layer);
                Destroy(gameObject);
            }
        }
      
    }
}
