/*
 * On start, copies RaycastEnabled onto the raycastTarget of a TextMeshProUGUI on the same object,
 * if there is one.
 */
using TMPro;
using UnityEngine;

public class TMPRORaycast : MonoBehaviour
{
	private void Start()
	{
		TextMeshProUGUI text = base.GetComponent<TextMeshProUGUI>();
		if (text != null)
		{
			text.raycastTarget = this.RaycastEnabled;
		}
	}

	public bool RaycastEnabled;
}
