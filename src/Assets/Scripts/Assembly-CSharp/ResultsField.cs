/*
 * Holds the text meshes for one results row and, once SetupStars is given a root, twelve star
 * renderers in bronze, silver, gold and V groups. SetStars shows one to three stars of one colour,
 * or the three V stars for no rating. ClearStars hides them all. The star methods do nothing until
 * SetupStars has run.
 */
using UnityEngine;

class ResultsField
{
    public TextMesh m_PositionText;
    public TextMesh m_ProfileText;
    public TextMesh m_ScoreText;
    public Transform m_AwardDummy;

    private Renderer[]  m_StarRenderers;
    private Transform   m_StarRoot;

    /// <summary>
    /// A null root leaves the row without stars, and SetStars and ClearStars then return without
    /// doing anything.
    /// </summary>
    public void SetupStars(Transform root)
    {
        if (root != null)
        {
            m_StarRoot = root;
            m_StarRenderers = new Renderer[12];
            // Hides the first Renderer found on the root or its children.
            m_StarRoot.GetComponentInChildren<Renderer>().enabled = false;
            int n = 0;
            string[] sStars = new string[] { "_B", "_S", "_G", "_V" };
            // Fills the array as Star_B1 to Star_B3, then the S, G and V groups, three each; a
            // missing child makes the lookup throw.
            foreach (var sStar in sStars)
            {
                for (int i = 1; i < 4; ++i)
                {
                    m_StarRenderers[n++] = m_StarRoot.FindChild("Star" + sStar + i).GetComponent<Renderer>();
                }
            }
        }
    }

    public void SetStars(RATING starRating)
    {
        if (m_StarRenderers == null)    //NOT INITTED!
            return;

        // All twelve are hidden first, so only the stars for the new rating remain visible.
        ClearStars();

        if (starRating == RATING.RATING_NOSTARS)    //SHOW ? (? ? ?)
        {
            Transform s1 = m_StarRoot.FindChild("Star_V1");
            Transform s2 = m_StarRoot.FindChild("Star_V2");
            Transform s3 = m_StarRoot.FindChild("Star_V3");
            s1.renderer.enabled = true;
            s2.renderer.enabled = true;
            s3.renderer.enabled = true;
        }
        else    //SHOW 1-3 Stars
        {
            // Example: RATING_2SILVER gives the base "Star_S" and a count of 2, which shows
            // Star_S1 and Star_S2. A rating not listed in these cases keeps a count of 0 and shows
            // nothing.
            string sBaseName = "Star_";
            switch (starRating)
            {
                case RATING.RATING_1BRONZE:
                case RATING.RATING_2BRONZE:
                case RATING.RATING_3BRONZE:
                    sBaseName += "B";
                    break;

                case RATING.RATING_1SILVER:
                case RATING.RATING_2SILVER:
                case RATING.RATING_3SILVER:
                    sBaseName += "S";
                    break;

                case RATING.RATING_1GOLD:
                case RATING.RATING_2GOLD:
                case RATING.RATING_3GOLD:
                    sBaseName += "G";
                    break;
                default:
                    break;
            }

            int nStars = 0;
            switch (starRating)
            {
                case RATING.RATING_1BRONZE:
                case RATING.RATING_1SILVER:
                case RATING.RATING_1GOLD:
                    nStars = 1;
                    break;
                case RATING.RATING_2BRONZE:
                case RATING.RATING_2SILVER:
                case RATING.RATING_2GOLD:
                    nStars = 2;
                    break;
                case RATING.RATING_3BRONZE:
                case RATING.RATING_3SILVER:
                case RATING.RATING_3GOLD:
                    nStars = 3;
                    break;
                default:
                    break;
            }

            for (int i = 1; i <= nStars; ++i)
            {
                Transform s = m_StarRoot.FindChild(sBaseName + i);
                s.renderer.enabled = true;
            }
        }
    }

    public void ClearStars()
    {
        if (m_StarRenderers != null)
        {
            foreach (var star in m_StarRenderers)
            {
                star.enabled = false;
            }
        }
    }
}
