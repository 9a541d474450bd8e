using DM;
using UnityEngine;

public class Ground : MonoBehaviour
{
    /// <summary>
    /// 해당 오브젝트가 다른 오브젝트(Collider)와 충돌했을때 호출됩니다.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
		// _Ball 오브젝트에게 충돌 알림
		if(_Ball.curBall)
			_Ball.curBall.ballFly.ColliderGround(collision);
    }
}
