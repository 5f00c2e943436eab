using UnityEngine;
using UnityEngine.UI;

namespace CHModel
{
  public class CHLine : MonoBehaviour
  {
    [SerializeField]
    private Image Image;

    [SerializeField]
    private CHEdge edge;

    private Vector3 localScale;
    private Color defaultColor;

    private Animator animator;

    public bool Selected
    {
      get { return this.gameObject.activeSelf; }
    }

    public CHEdge Edge
    {
      get { return edge; }
    }

    public Color Color
    {
      get { return Image ? Image.color : Color.white; }
      // White values are ignored, so this setter can never change the colour to white.
      set { if (Image != null && value != Color.white) Image.color = value; }
    }

    public bool HighlightEnabled
    {
      get { return animator ? animator.GetBool("Highlight") : false; }
      set { if (animator) animator.SetBool("Highlight", value); }
    }

    void Awake()
    {
      localScale = Vector3.one;
      localScale.x = (edge == CHEdge.Top || edge == CHEdge.Bottom) ? 1.2f : 1.0f;
      localScale.y = (edge == CHEdge.Left || edge == CHEdge.Right) ? 1.2f : 1.0f;
      // The colour is read through the property, so it falls back to white when no Image is
      // assigned.
      defaultColor = Color;

      animator = GetComponent<Animator>();
    }

    public void Reset()
    {
      SetSelection(false);
      Color = defaultColor;
    }

    public bool MarkSelection(bool selected)
    {
      // Returns false when the state is already as requested and true when it toggled. For
      // example, MarkSelection(true) on a hidden line shows it at the stretched scale.
      if (Selected == selected)
      {
        return false;
      }
      this.gameObject.SetActive(selected);
      this.gameObject.transform.localScale = selected ? localScale : Vector3.one;
      return true;
    }

    public void SetSelection(bool selected)
    {
      // The Highlight bool is set only while the object is active: before hiding, so the highlight
      // is cleared, and after showing, so it is applied.
      if (this.gameObject.activeSelf)
      {
        HighlightEnabled = selected;
      }
      this.gameObject.SetActive(selected);
      this.gameObject.transform.localScale = Vector3.one;

      if (this.gameObject.activeSelf)
      {
        HighlightEnabled = selected;
      }
    }
  }
}
