/*
 * Shows a star rating on nine named child renderers. Start caches the children in bronze, silver
 * and gold order. SetRating hides all of them, then enables one to three stars of a single tier.
 * SetRating reads the cached array, so it must not be called before Start.
 */
using UnityEngine;

public class HIGHSCORERATING : MonoBehaviour
{
	private GameObject[] m_AllStars;
    private void Start()
    {
        m_AllStars = new GameObject[9];
        m_AllStars[0] = transform.FindChild("starsB1").gameObject;
        m_AllStars[1] = transform.FindChild("starsB2").gameObject;
        m_AllStars[2] = transform.FindChild("starsB3").gameObject;
        m_AllStars[3] = transform.FindChild("starsS1").gameObject;
        m_AllStars[4] = transform.FindChild("starsS2").gameObject;
        m_AllStars[5] = transform.FindChild("starsS3").gameObject;
        m_AllStars[6] = transform.FindChild("starsG1").gameObject;
        m_AllStars[7] = transform.FindChild("starsG2").gameObject;
        m_AllStars[8] = transform.FindChild("starsG3").gameObject;
    }
	
	public void SetRating(RATING r)
	{
		foreach(GameObject go in m_AllStars)
		{
			go.renderer.enabled = false;
		}
		// The tier letter and the count are chosen separately and then joined into child names.
		// For example, RATING_2SILVER gives prefix "starsS" and n = 2, which enables starsS1 and
		// starsS2.
		string prefix = "stars";
		switch(r)
		{
			case RATING.RATING_1BRONZE:
			case RATING.RATING_2BRONZE:
			case RATING.RATING_3BRONZE:
				prefix+="B";
				break;
			case RATING.RATING_1SILVER:
			case RATING.RATING_2SILVER:
			case RATING.RATING_3SILVER:
				prefix+="S";
				break;
			case RATING.RATING_1GOLD:
			case RATING.RATING_2GOLD:
			case RATING.RATING_3GOLD:
				prefix+="G";
				break;
		}
		// Any rating not listed leaves n at 0, so all stars stay hidden.
		int n = 0;
		switch(r)
		{
			case RATING.RATING_1BRONZE:
			case RATING.RATING_1SILVER:
			case RATING.RATING_1GOLD:
				n=1;
				break;
			case RATING.RATING_2BRONZE:
			case RATING.RATING_2SILVER:
			case RATING.RATING_2GOLD:
				n=2;
				break;
			case RATING.RATING_3BRONZE:
			case RATING.RATING_3SILVER:
			case RATING.RATING_3GOLD:
				n=3;
				break;
		}
		for(int i = 1;i<=n;i++)
		{
			// The stars are looked up by name here, not through m_AllStars, so the child names
			// must match the prefix and number exactly.
			transform.FindChild(prefix+i).renderer.enabled=true;
		}
	}
}
