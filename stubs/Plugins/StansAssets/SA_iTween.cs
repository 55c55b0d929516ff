// Stands in for Stan's Assets' SA_iTween: MoveTo and ShakePosition run over frames on the target.
using System.Collections;
using UnityEngine;

namespace SA.Common.Animation
{
	public enum EaseType
	{
		linear
	}

	public class SA_iTween : MonoBehaviour
	{
		private Vector3 m_from;
		private Vector3 m_to;
		private Vector3 m_shake;
		private bool m_isShake;
		private bool m_isLocal;
		private float m_time;
		private float m_elapsed;

		public static Hashtable Hash(params object[] args)
		{
			Hashtable table = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				table[args[i]] = args[i + 1];
			}
			return table;
		}

		public static void MoveTo(GameObject target, Hashtable args)
		{
			// Only islocal, time, x, y and z are read; iTween also honors keys such as delay,
			// easetype and oncomplete.
			SA_iTween tween = target.AddComponent<SA_iTween>();
			tween.m_isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
			tween.m_time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
			tween.m_from = tween.Position;
			Vector3 to = tween.m_from;
			if (args.ContainsKey("x")) to.x = System.Convert.ToSingle(args["x"]);
			if (args.ContainsKey("y")) to.y = System.Convert.ToSingle(args["y"]);
			if (args.ContainsKey("z")) to.z = System.Convert.ToSingle(args["z"]);
			tween.m_to = to;
		}

		public static void ShakePosition(GameObject target, Vector3 amount, float time)
		{
			SA_iTween tween = target.AddComponent<SA_iTween>();
			tween.m_isShake = true;
			tween.m_isLocal = true;
			tween.m_shake = amount;
			tween.m_time = time;
			tween.m_from = tween.Position;
			tween.m_to = tween.m_from;
		}

		private Vector3 Position
		{
			get { return m_isLocal ? transform.localPosition : transform.position; }
			set { if (m_isLocal) transform.localPosition = value; else transform.position = value; }
		}

		void Update()
		{
			m_elapsed += Time.deltaTime;
			float rate = m_time <= 0f ? 1f : Mathf.Clamp01(m_elapsed / m_time);
			if (m_isShake)
			{
				float left = 1f - rate;
				Position = m_from + new Vector3(Random.Range(-1f, 1f) * m_shake.x, Random.Range(-1f, 1f) * m_shake.y, Random.Range(-1f, 1f) * m_shake.z) * left;
			}
			else
			{
				// The move is always linear; iTween eases with easeOutExpo unless told otherwise.
				Position = Vector3.Lerp(m_from, m_to, rate);
			}
			if (1f <= rate)
			{
				Position = m_to;
				Destroy(this);
			}
		}
	}
}
