/*
 * Keeps a foldable building entry's animator in step with its toggle, and sizes the entry's height
 * to the number of products listed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainBuildingList : MonoBehaviour {

    public Toggle toggle;
    public Animator animator;
    public UIProductsList productsList;
    public float animationValue;
    public LayoutElement layoutElement;
    void OnEnable()
    {
        animator.SetBool("isOpen",toggle.isOn);
    }

    public void ValueChanged()
    {
        animator.SetBool("isOpen", toggle.isOn);
    }

    void Update()
    {
        // Height is 80 plus 80 for each product, scaled by animationValue; for example, 3 products
        // at 0.5 gives 80 + 120 = 200.
        layoutElement.preferredHeight = Mathf.FloorToInt(80 + (productsList.productsAmountData.Count * 80 * animationValue));
    }
}
