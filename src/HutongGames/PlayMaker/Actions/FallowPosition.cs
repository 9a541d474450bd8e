/*
 * Moves a GameObject by blending two paths. Curve A moves it from "from" toward targetA, curve B
 * moves it from "from" toward targetB, and animWeight mixes the two results. Time is normalized by
 * duration. The last key of animWeight marks the end of the motion, and that curve's post-wrap
 * mode decides whether the motion loops. OnEnter captures the start position and caches the end
 * and looping values, and both OnEnter and OnUpdate drive UpdateAnimation. The action never calls
 * Finish after it starts. It leaves through finishEvent or keeps running.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip ("Animates the value of a Float Variable using an Animation Curve.")]
	[ActionCategory ("FB2")]
	public class FallowPosition : FsmStateAction
	{
        [RequiredField]
		public FsmOwnerDefault gameObject;
		
		public FsmBool setStartToCurrentValue;

		public FsmVector3 from;
		
		[Tooltip("The animation curve to use.")]
		[RequiredField]
        public FsmAnimationCurve animCurveA;
		[RequiredField]
        public FsmVector3 targetA;
		
		[Tooltip("The animation curve to use.")]
		[RequiredField]
        public FsmAnimationCurve animCurveB;

		[RequiredField]
        public FsmVector3 targetB;

		[RequiredField]
        public FsmAnimationCurve animWeight;
		
        public FsmFloat duration;
		
		public FsmBool setEndToFrom;
		
		public FsmEvent finishEvent;

        public Space space;

        public bool realTime;

		private float startTime;
		private float currentTime;
        private float endTime;
        private bool looping;

		public override void Reset()
		{
			setStartToCurrentValue = true;

            setEndToFrom = true;

            gameObject = null;
			from = null;
            animCurveA = null;
            targetA = null;
            animCurveB = null;
            targetB = null;
            animWeight = null;

			finishEvent = null;
			realTime = false;
			duration = 1.0f;
            space = Space.World;
		}

		public override void OnEnter()
		{			
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}

			if (setStartToCurrentValue.Value)
			{
                // The start is captured in the same space that UpdateAnimation later writes, so
                // world and local motion stay consistent.
                from.Value = space == Space.World ? go.transform.position : go.transform.localPosition;
			}

			// startTime is read only in realTime mode. In the other mode, time builds up from
			// deltaTime.
			startTime = FsmTime.RealtimeSinceStartup;
			currentTime = 0f;

            // Without keys on the weight curve, no end time exists, so the action finishes before
            // moving anything.
            if (animWeight == null ||
                animWeight.curve == null ||
                animWeight.curve.keys.Length == 0)
            {
                Finish();
                return;
            }
			
			// Cache end time.
            endTime = animWeight.curve.keys[animWeight.curve.length - 1].time;
			
			// Cache looping
            looping = ActionHelpers.IsLoopingWrapMode(animWeight.curve.postWrapMode);
			
			UpdateAnimation();
		}

		public override void OnUpdate()
		{
			// Both modes give normalized time. Example: duration 2 and one elapsed second give
			// currentTime 0.5.
			if (realTime)
			{
				currentTime = (FsmTime.RealtimeSinceStartup - startTime) / duration.Value;
			}
			else
			{
				currentTime += Time.deltaTime / duration.Value;
			}
			
			UpdateAnimation();
		}

		private void UpdateAnimation()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}

            // A missing curve A or B gives weight 0, so that path stays at "from".
            float xWeight = animCurveA == null || animCurveA.curve == null ? 0 : animCurveA.curve.Evaluate(currentTime);
            float yWeight = animCurveB == null || animCurveB.curve == null ? 0 : animCurveB.curve.Evaluate(currentTime);
            float weight = animWeight.curve.Evaluate(currentTime);

            // Example: xWeight 1, yWeight 0.5 and weight 0.25 place the object 75% of the way
            // toward targetA and 25% toward the midpoint between "from" and targetB.
            Vector3 calTarget = Vector3.Lerp(from.Value, targetA.Value, xWeight);

            Vector3 calTargetXY =  Vector3.Lerp(from.Value, targetB.Value, yWeight);

            if(space == Space.World)
            {
                go.transform.position = Vector3.Lerp(calTarget,calTargetXY,weight);
            }
            else
            {
                go.transform.localPosition = Vector3.Lerp(calTarget, calTargetXY, weight);
            }
			
			if (currentTime >= endTime)
			{
				if (setEndToFrom.Value)
				{
                    if (space == Space.World)
                    {
                        go.transform.position = from.Value;
                    }
                    else
                    {
                        go.transform.localPosition = from.Value;
                    }
				}
				if (looping)
				{
					// The overshoot past endTime is kept, and startTime is moved back by the same
					// amount. This keeps realTime mode continuous across loops.
					currentTime -= endTime;
					startTime = FsmTime.RealtimeSinceStartup - currentTime * duration.Value;
				}
				else if (finishEvent != null)
				{
					Fsm.Event(finishEvent);
				}
			}
		}
	}
}
