/*
 * Sprite marker placed over board cells; Initialize must run first, caching the SpriteRenderer and
 * Transform the setters use and starting hidden.
 */
using UnityEngine;

public class CellHighlighter : MonoBehaviour {
	SpriteRenderer sp;
	Transform transform;

	public void Initialize() {
		sp = GetComponent<SpriteRenderer>();
		transform = GetComponent<Transform>();
		gameObject.SetActive(false);

	}

	public int SortingOrder {
		set {
			sp.sortingOrder = value;
		}
	}

	public bool Enable {
		set {
			gameObject.SetActive(value);
		}
	}

	public Vector3 position {
		set {
			transform.position = value;
		}
	}
}
