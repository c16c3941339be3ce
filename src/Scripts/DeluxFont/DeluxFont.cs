/*
 * Draws a TextMesh with a black drop shadow: Awake builds a second TextMesh as a child offset by
 * shadowOffset and copies the font settings onto it. The text property then writes each new string
 * to both meshes so they stay the same.
 */
using UnityEngine;

public class DeluxFont : MonoBehaviour {

	public TextMesh textMesh;
	private GameObject shadowMeshGO;
	private TextMesh shadowMesh;

	public Vector3 shadowOffset = Vector3.one;

	string textString = string.Empty;


	void Awake () {
		// Init properties of the typical text mesh.
		MeshRenderer mr = textMesh.GetComponent<MeshRenderer>();

		// create a shadow font.
		shadowMeshGO = new GameObject( "shadow:" + name );
		// Adding a TextMesh component also brings in a MeshRenderer, which is why GetComponent on
		// the next line finds one.
		shadowMesh = shadowMeshGO.AddComponent<TextMesh>();
		MeshRenderer smr = shadowMeshGO.GetComponent<MeshRenderer>();

		shadowMeshGO.transform.parent = textMesh.transform;
		// shadowOffset is applied as a local position under the main text, so the shadow moves
		// along with it.
		shadowMeshGO.transform.localPosition = shadowOffset;
		smr.material = mr.material;
		smr.material.SetColor( "_Color", Color.black );
		shadowMesh.font = textMesh.font;
		shadowMesh.alignment = textMesh.alignment;
		shadowMesh.anchor = textMesh.anchor;
		shadowMesh.characterSize = textMesh.characterSize;
		shadowMesh.fontSize = textMesh.fontSize;
		shadowMesh.fontStyle = textMesh.fontStyle;

		textMesh.text = textString;
		shadowMesh.text = textString;
	}
	
	public string text {
		get {
			return textString;
		}
		// Awake must have run before this setter is used, since it also writes to shadowMesh.
		set {
			textString = value;
			textMesh.text = textString;
			shadowMesh.text = textString;
		}
	}
}
