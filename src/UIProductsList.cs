using UnityEngine;
using System.Collections.Generic;

// The product rows of the main building's list.
public class UIProductsList : MonoBehaviour
{
	public List<ProductAmount> productsAmountData = new List<ProductAmount> ();
}
