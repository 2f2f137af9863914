/*
 * Runs a fired flare's life each frame. After one second it shows the explosion if above y = 0,
 * stops smoke emission and raises drag. After fifteen seconds, or once below y = 0, it stops the
 * explosion particles and destroys itself five seconds later.
 */
using System.Collections;
using UnityEngine;

public class FlareGunProjectile : MonoBehaviour
{
	private const float MAX_LIFETIME = 15.0f;

	float lifeTime = 0.0f;

	[SerializeField]
	private GameObject _explosion;
	[SerializeField]
	private GameObject _smokeTrail;

	bool destroying = false;

	void Update()
	{
		lifeTime += 1.0f * Time.deltaTime;
		if (lifeTime > 1.0f)
		{
			if (this.transform.position.y > 0)
			{
				_explosion.SetActive(true);
			}
			_smokeTrail.GetComponent<ParticleSystem>().enableEmission = false;
			this.rigidbody.drag = 5.0f;
		}

		if (lifeTime > MAX_LIFETIME || this.transform.position.y < 0)
		{
			// The flag stops the coroutine, which is started by its name string, from restarting
			// every frame.
			if (!destroying)
			{
				destroying = true;
				this.StartCoroutine("DestoryOverTime");
				this.rigidbody.drag = 5.0f;
			}
		}
	}

	IEnumerator DestoryOverTime()
	{
		_explosion.GetComponent<ParticleSystem>().Stop(true);

		yield return new WaitForSeconds(5.0f);

		Destroy(this.gameObject);
	}
}
