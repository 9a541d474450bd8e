/*
 * Runs a pitching test. Start moves the TouchArea to the pitcher and hides the bat icon. In
 * Update, a press in the lower-right screen quarter starts the aiming touch, and the release fixes
 * the target and throws. While a ball is out, the component turns itself off. UpdateBall turns it
 * back on when the ball's throw or flight ends. FlyBall can launch a ball as a fixed fly once it
 * reaches the plate.
 */
using System.Collections;
using DM;
using UnityEngine;

public class PitcherEditor : MonoBehaviour
{
	public string skillName = "slider";
	public float skillWeight = 1f;

	#region Callback

	void Start()
	{
		if(!TouchArea.instance)
			return;

		TouchArea.instance.transform.position = Pitcher.instance.transform.position;
		TouchArea.instance.ShowBatIcon(false);
	}

	void Update()
	{
		Vector3 mousePos = Input.mousePosition;
		// Uses the same lower-right screen quarter as the batting editor.
		if(mousePos.x <= Screen.width >> 1 || mousePos.x >= Screen.width || mousePos.y >= Screen.height >> 1 || mousePos.y >= Screen.height)
			return;

		bool IsTouchMouse = false;

		IsTouchMouse = Input.GetMouseButtonDown(0);
		if(IsTouchMouse)
		{
			TouchArea.instance.Begin (()=>
				{
					TouchArea.instance.UpdatePitcingIcon();
				});
		}

		IsTouchMouse = Input.GetMouseButtonUp(0);
		if(IsTouchMouse)
		{
			TouchArea.instance.End();
			TouchArea.instance.PitchingTarget();

			// The throw starts on release, after the target has been set.
			MakeBall();
		}
	}

	void MakeBall()
	{
		// Disabled until the ball ends (throwEnd or flyEnd), blocking a second throw from input;
		// it comes back on then unless the hitting view is shown.
		enabled = false;

		_BallData.instance.DestroyAllBalls();

		Pitching pitching = Pitcher.instance.GetComponentInChildren<Pitching>();
		pitching.ThrowBall(skillName, (Pitcher.eState eSTATE, _Ball _BALL) => 
			{
				switch(eSTATE)
				{
					case Pitcher.eState.BallThrow:
					{
						_BALL.callbackState += UpdateBall;

						_BALL.Throw(skillName, skillWeight);
						_BALL.ballThrow.Throw(_BALL.transform, pitching.ballEquip, 1f);
					}
					break;

					case Pitcher.eState.EndMotion:
					{
					}
					break;
				}
			});
	}

	IEnumerator FlyBall(_Ball ball)
	{
		// Polls every physics step until the ball is at or past z 0. It then launches the ball
		// along +z at -45 by 0 degrees with power 150.
		while(ball.ballTM.position.z > 0f)
			yield return new WaitForFixedUpdate();

		ball.MakeFly(ball.ballTM.position, new Vector3(0f, 0f, 1f), new Vector2(-45f, 0f), 150f);
		ball.Fly();
		ball.SetState(_Ball.eState.hit);
	}

	void UpdateBall(_Ball ball, _Ball.eState ballState)
	{
		switch(ballState)
		{
			case _Ball.eState.throwEnd:
			{
				// Turns back on only while the batting editor is off, so that the two editors
				// don't both read input.
				enabled = !GetComponent<HitterEditor>().enabled;
				UnityEngine.Object.DestroyObject(ball.gameObject);
			}
			break;
			case _Ball.eState.hit:
			{
			}
			break;
			case _Ball.eState.hitLandFirst:
			{
			}
			break;
			case _Ball.eState.flying:
			{
				if(ball.ballFly.IsFalldown == false)
					break;
			}
			break;
			case _Ball.eState.flyFalldownFirst:
			{
			}
			break;
			case _Ball.eState.flyEnd:
			{
				enabled = !GetComponent<HitterEditor>().enabled;
			}
			break;
		}
	}

	#endregion
}
