/*
 * Once activated, each frame finds colliders at a point just below this object and calls
 * TryLightActivate on their ActivatableObject, then TryLightDeactivate on ones no longer there.
 * Optional animation toggles this object's own activation on random timers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LightController : MonoBehaviour {

	public bool isAnimated;
	public float animateDelay = 3.0f;

	private List<Collider2D> previousCols = new List<Collider2D>();
	private List<Collider2D> currentCols = new List<Collider2D>();
	private ActivatableObject tempAO;

	private static Vector2 offsetVector = new Vector2(0.0f, -0.8375f);

	private void Start() {
		if (isAnimated) {
			StartCoroutine("AnimateLight");
		}
	}

	public void Activate() {
		StartCoroutine("CastLight");
	}

	public void Deactivate() {
		// StopLight then turns off whatever the final pass hit.
		StopCoroutine("CastLight");
		StopLight();
	}

	private IEnumerator CastLight() {
		while (true) {
			// currentCols gets a new list next, so previousCols keeps last frame's hits.
			previousCols = currentCols;
			currentCols = new List<Collider2D>(Physics2D.OverlapPointAll((Vector2) transform.position + offsetVector));

			foreach (Collider2D col in currentCols) {
				if (tempAO = col.GetComponent<ActivatableObject>()) {
					tempAO.TryLightActivate(Directions.None);
				}
			}

			// Only colliders that left the point are turned off, so still-lit objects don't
			// flicker.
			foreach (Collider2D col in previousCols) {
				if (!currentCols.Contains(col)) {
					if (tempAO = col.GetComponent<ActivatableObject>()) {
						tempAO.TryLightDeactivate();
					}
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private void StopLight() {
		foreach (Collider2D col in currentCols) {
			if (tempAO = col.GetComponent<ActivatableObject>()) {
				tempAO.TryLightDeactivate();
			}
		}
	}

	// loop that controls the light behavior
	private IEnumerator AnimateLight() {
		// The random first wait keeps lights with equal delays out of sync.
		yield return new WaitForSeconds(Random.Range(0, animateDelay));
		while (true) {
			yield return new WaitForSeconds(Random.Range(animateDelay / 2.0f, animateDelay));
			// RequireReceiver logs an error if nothing on this GameObject handles TryActivate.
			SendMessage("TryActivate", Directions.None, SendMessageOptions.RequireReceiver);
			yield return new WaitForSeconds(Random.Range(animateDelay / 2.0f, animateDelay));
			SendMessage("TryDeactivate", Directions.None, SendMessageOptions.RequireReceiver);
		}
	}
}
