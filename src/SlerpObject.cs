/*
 * Moves an object along a curved path from sunrise to sunset. Play stores the end points, timing
 * curve and duration, and picks a random y offset for the arc's centre. Each frame, Update slerps
 * the two end vectors around that centre. Once the duration has passed, it stops and calls the
 * finish callback.
 */
using UnityEngine;
using Lorneren;

public class SlerpObject : RHMonoBehaviour {
    public enum Status
    {
        Play,
        None,
    }

    public Vector3 sunrise = Vector3.zero;
    public Vector3 sunset = Vector3.zero;
    public AnimationCurve m_ac = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public float journeyTime = 1f;

    private float startTime;

    private System.Action m_finishedCallback;
    private Vector3 m_centerRand;

    private Status m_status = Status.None;
    public Status status
    {
        get
        {
            return m_status;
        }
    }
	
	private void Update () 
    {
        if(Status.Play == status)
        {
            // Slerping vectors measured from a centre shifted off the midpoint bends the path into
            // an arc instead of a straight line.
            var sunMid = (sunrise + sunset) * 0.5f;
            sunMid += m_centerRand;

            var dawnRelVec = sunrise - sunMid;
            var sunsetRelVec = sunset - sunMid;

            // Progress is elapsed time divided by journeyTime, passed through the curve; for
            // example, 0.5 s into a 1 s journey evaluates the curve at 0.5.
            var time = m_ac.Evaluate((Time.time - startTime) / journeyTime);
            cacheTransform.position = Vector3.Slerp(dawnRelVec, sunsetRelVec, time);
            cacheTransform.position += sunMid;

            // This check follows the position update, so the last frame is placed before the
            // callback runs.
            if (Time.time - startTime > journeyTime)
            {
                m_status = Status.None;
                if(null != m_finishedCallback)
                {
                    m_finishedCallback();
                }
            }
        }
	}

    public void Play(Vector3 sunrise, Vector3 sunset, AnimationCurve ac, float time, System.Action finishedCallback)
    {
        startTime = Time.time;
        this.sunrise = sunrise;
        this.sunset = sunset;
        this.m_ac = ac;
        this.journeyTime = time;

        m_centerRand = new Vector3(0f, Random.Range(-1f, -2f), 0);

        m_finishedCallback = finishedCallback;

        m_status = Status.Play;
    }
}
