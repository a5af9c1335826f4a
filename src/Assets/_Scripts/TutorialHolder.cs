/*
 * A scene singleton that holds serialized tutorial prefabs and creates copies of them on demand.
 * GetItem maps a GOItems value to its prefab and instantiates it under the canvas. The undo button
 * is the exception, created with no parent, as is the undo panel, which goes under gamePanel;
 * values without a case give null. The GetUIItem overloads and GetComponent build on GetItem or on
 * Resources prefabs loaded by name, reset the new object's scale to one and return the requested
 * component.
 */
using UnityEngine;

public class TutorialHolder : GenericSingletonMonoBehaviour<TutorialHolder>
{
	[SerializeField]
	private GameObject tutorialCharacter;

	[SerializeField]
	private GameObject tutorialBoard;

	[SerializeField]
	private GameObject tutorialHand;

	[SerializeField]
	private GameObject tutorialArrow;

	[SerializeField]
	private GameObject tutorialPopUp;

	[SerializeField]
	private GameObject boosterInfoPanel;

	[SerializeField]
	private GameObject arrowHolder;

	[SerializeField]
	private GameObject inactiveBoosterInfoPanel;

	[SerializeField]
	private GameObject undoButton;

	[SerializeField]
	private GameObject undoPanel;

	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private Sprite gradientSprite;

	[SerializeField]
	private GameObject gamePanel;

	private void Awake()
	{
		// Calls the base class's Awake so its startup work still runs alongside this class's own
		// Awake.
		base.Awake();
	}

	public GameObject GetItem(GOItems item)
	{
		Transform canvasTransform = canvas.GetComponent<Transform>();
		GameObject result;
		switch (item)
		{
		case GOItems.TutorialCharacter:
			result = Object.Instantiate(tutorialCharacter, canvasTransform);
			break;
		case GOItems.TutorialBoard:
			result = Object.Instantiate(tutorialBoard, canvasTransform);
			break;
		case GOItems.TutorialHand:
			result = Object.Instantiate(tutorialHand, canvasTransform);
			break;
		case GOItems.TutorialArrow:
			result = Object.Instantiate(tutorialArrow, canvasTransform);
			break;
		case GOItems.TutorialPopUp:
			result = Object.Instantiate(tutorialPopUp, canvasTransform);
			break;
		case GOItems.BoosterInfoPanel:
			result = Object.Instantiate(boosterInfoPanel, canvasTransform);
			break;
		case GOItems.ArrowHolder:
			result = Object.Instantiate(arrowHolder, canvasTransform);
			break;
		case GOItems.InactiveBoosterInfoBox:
			result = Object.Instantiate(inactiveBoosterInfoPanel, canvasTransform);
			break;
		case GOItems.UnDoButton:
			result = Object.Instantiate(undoButton);
			// This copy has no parent, so its scale is set to one explicitly rather than inherited
			// from a canvas.
			result.transform.localScale = Vector3.one;
			break;
		case GOItems.UnDoPanel:
			result = Object.Instantiate(undoPanel, gamePanel.transform);
			// Parented under gamePanel instead of the canvas, with its scale reset to one after
			// parenting.
			result.transform.localScale = Vector3.one;
			break;
		default:
			result = null;
			break;
		}
		return result;
	}

	public T GetUIItem<T>(GOItems item)
	{
		GameObject go = GetItem(item);
		// A GOItems value that reaches the default case makes GetItem return null, so go.transform
		// throws for it.
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}

	public T GetUIItem<T>(string prefabName)
	{
		// Resources.Load returns null for an unknown prefab name, and Object.Instantiate then
		// throws.
		GameObject go = Object.Instantiate(Resources.Load(prefabName) as GameObject, canvas.transform);
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Works like GetUIItem(string) except that the instance is created at the scene root rather
	/// than under the canvas.
	/// </summary>
	public T GetComponent<T>(string prefabName)
	{
		GameObject go = Object.Instantiate(Resources.Load(prefabName) as GameObject);
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}

	public Sprite GetGradientSprite()
	{
		return gradientSprite;
	}
}
