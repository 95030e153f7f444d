/*
 * Holds a per-object length set in the Inspector and exposes it as Length, alongside shortcuts to
 * the GameObject and Transform, using the same lazy find-or-create singleton lookup as the other
 * managers.
 */
using UnityEngine;

internal sealed class CoinsProperties : MonoBehaviour
{
    private static CoinsProperties instance;

    internal static CoinsProperties Instance
    {
        get
        {
            if(instance != null)
            {
                return instance;
            }
            instance = FindObjectOfType(typeof(CoinsProperties)) as CoinsProperties;

            if(instance != null)
            {
                return instance;
            }

            GameObject myGameObject = new GameObject("CoinsProperties");
            instance = myGameObject.AddComponent<CoinsProperties>();

            return instance;
        }
    }
	internal GameObject GO
    {
        get
        {
            return this.gameObject;
        }
    }

    internal Transform T
    {
        get
        {
            return this.transform;
        }
    }
	
	[SerializeField] private float lenght;
	
	internal float Length
	{
		get
		{
			return lenght;
		}
		set
		{
			lenght = value;
		}
	}
}
