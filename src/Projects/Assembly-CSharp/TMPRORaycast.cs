using TMPro;
using UnityEngine;

public class TMPRORaycast : MonoBehaviour
{
	private void Start()
	{
		TextMeshProUGUI component = base.GetComponent<TextMeshProUGUI>();
		if (component != null)
		{
			component.raycastTarget = this.RaycastEnabled;
		}
	}

	public bool RaycastEnabled;
}
