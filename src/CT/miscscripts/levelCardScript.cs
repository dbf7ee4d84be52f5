/*
 * Level card version of the star display, using "level_stars" child names. It also lets SetTo be
 * applied by raising SetNow, for instance from the inspector. Start caches nine star children in
 * bronze, silver and gold order. SetRating hides all of them, then shows one to three stars of a
 * single tier.
 */
using UnityEngine;

public class LEVELCARD : MonoBehaviour
{
	public RATING SetTo;
	public bool SetNow;
	
	private GameObject[] m_AllStars;
	
	private void Start()
	{
        m_AllStars = new GameObject[9];
        m_AllStars[0] = transform.FindChild("level_starsB1").gameObject;
        m_AllStars[1] = transform.FindChild("level_starsB2").gameObject;
        m_AllStars[2] = transform.FindChild("level_starsB3").gameObject;
        m_AllStars[3] = transform.FindChild("level_starsS1").gameObject;
        m_AllStars[4] = transform.FindChild("level_starsS2").gameObject;
        m_AllStars[5] = transform.FindChild("level_starsS3").gameObject;
        m_AllStars[6] = transform.FindChild("level_starsG1").gameObject;
        m_AllStars[7] = transform.FindChild("level_starsG2").gameObject;
        m_AllStars[8] = transform.FindChild("level_starsG3").gameObject;
	}
	
	private void Update()
	{
		// SetNow works as a one-shot trigger: it is cleared before the rating is applied, so each
		// raise applies SetTo exactly once.
		if(SetNow)
		{
			SetNow = false;
			SetRating(SetTo);
		}
	}
	
	public void SetRating(RATING r)
	{
		foreach(GameObject go in m_AllStars)
		{
			go.renderer.enabled = false;
		}
		// For example, RATING_3GOLD gives prefix "level_starsG" and n = 3, which enables
		// level_starsG1 to level_starsG3. A rating not listed keeps n at 0 and shows no stars.
		string prefix = "level_stars";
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
			transform.FindChild(prefix+i).renderer.enabled=true;
		}
	}
}
