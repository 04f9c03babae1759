/*
 * Turns an elo score into a rank badge on a UI Image: a rank name, a tint colour, and one of five
 * sprites, each with its own size. setElo is the only method that changes state. getRankColor and
 * getRankName return what the last setElo call chose, so before any call they give a fully
 * transparent black colour and null. The decision runs in two passes: elo thresholds pick the
 * colour, sprite and name, then the chosen sprite picks the image's tint and size.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeManager : MonoBehaviour
{
    /// <summary>
    /// These are the tier tints. Only the four lowest tiers and Platine/Diamant apply theirs to the
    /// image; the three highest show their sprite in white, though getRankColor still returns every
    /// tier's colour.
    /// </summary>
    [SerializeField] private Color FerColor;
    [SerializeField] private Color BronzeColor;
    [SerializeField] private Color ArgentColor;
    [SerializeField] private Color OrColor;
    [SerializeField] private Color PlatineColor;
    [SerializeField] private Color DiamantColor;
    [SerializeField] private Color MaitreColor;
    [SerializeField] private Color GrandMaitreColor;
    [SerializeField] private Color LegendeColor;

    [SerializeField] private Image BadgeImage;

    /// <summary>
    /// Four tiers share this sprite and differ only by tint; each sprite group has its own target
    /// width and height.
    /// </summary>
    [SerializeField] private Sprite FerBronzeArgentOrBadge;
    [SerializeField] private float FerBronzeArgentOrWidth;
    [SerializeField] private float FerBronzeArgentOrHeight;
    [SerializeField] private float FerBronzeArgentOrScaleFactor;

    [SerializeField] private Sprite PlatineDiamantBadge;
    [SerializeField] private float PlatineDiamantWidth;
    [SerializeField] private float PlatineDiamantHeight;
    [SerializeField] private float PlatineDiamantScaleFactor;

    [SerializeField] private Sprite MaitreBadge;
    [SerializeField] private float MaitreWidth;
    [SerializeField] private float MaitreHeight;
    [SerializeField] private float MaitreScaleFactor;

    [SerializeField] private Sprite GrandMaitreBadge;
    [SerializeField] private float GrandMaitreWidth;
    [SerializeField] private float GrandMaitreHeight;
    [SerializeField] private float GrandMaitreScaleFactor;

    [SerializeField] private Sprite LegendeBadge;
    [SerializeField] private float LegendeWidth;
    [SerializeField] private float LegendeHeight;
    [SerializeField] private float LegendeScaleFactor;

    private Color rankColor;
    private string rankName;
    private int elo;
    /// <summary>
    /// Scratch vector reused to build the sizeDelta on each call.
    /// </summary>
    private Vector2 imageSize;

    public Color getRankColor()
    {
        return rankColor;
    }

    public string getRankName()
    {
        return rankName;
    }

    void Start()
    {
    }

    public void setElo(int elo)
    {
        this.elo = elo;

        // Every branch below reassigns these, so the initial values never survive.
        Color badgeColor = FerColor;
        Sprite badgeSprite = FerBronzeArgentOrBadge;

        // Each bound is exclusive: 699 is Fer, 700 is Bronze, and anything from 3000 up is
        // Légende; negative scores fall into Fer.
        if (elo < 700)
        {
            badgeColor = FerColor;
            badgeSprite = FerBronzeArgentOrBadge;
            rankName = "Fer";
        }
        else if (elo < 1000)
        {
            badgeColor = BronzeColor;
            badgeSprite = FerBronzeArgentOrBadge;
            rankName = "Bronze";
        }
        else if (elo < 1300)
        {
            badgeColor = ArgentColor;
            badgeSprite = FerBronzeArgentOrBadge;
            rankName = "Argent";
        }
        else if (elo < 1600)
        {
            badgeColor = OrColor;
            badgeSprite = FerBronzeArgentOrBadge;
            rankName = "Or";
        }
        else if (elo < 1900)
        {
            badgeColor = PlatineColor;
            badgeSprite = PlatineDiamantBadge;
            rankName = "Platine";
        }
        else if (elo < 2100)
        {
            // For instance 1950 fails elo < 1900 but passes elo < 2100, giving Diamant with the
            // shared Platine/Diamant sprite.
            badgeColor = DiamantColor;
            badgeSprite = PlatineDiamantBadge;
            rankName = "Diamant";
        }
        else if (elo < 2400)
        {
            badgeColor = MaitreColor;
            badgeSprite = MaitreBadge;
            rankName = "Maître";
        }
        else if (elo < 3000)
        {
            badgeColor = GrandMaitreColor;
            badgeSprite = GrandMaitreBadge;
            rankName = "Grand maître";
        }
        else
        {
            badgeColor = LegendeColor;
            badgeSprite = LegendeBadge;
            rankName = "Légende";
        }

        this.rankColor = badgeColor;

        BadgeImage.sprite = badgeSprite;

        // Sprites are compared by reference, so if two tier fields point to the same asset, the
        // earliest branch here decides the tint and size.
        if (badgeSprite == FerBronzeArgentOrBadge)
        {
            BadgeImage.color = badgeColor;
            imageSize.x = FerBronzeArgentOrWidth;
            imageSize.y = FerBronzeArgentOrHeight;
            BadgeImage.rectTransform.sizeDelta = imageSize;
        }
        else if (badgeSprite == PlatineDiamantBadge)
        {
            BadgeImage.color = badgeColor;
            imageSize.x = PlatineDiamantWidth;
            imageSize.y = PlatineDiamantHeight;
            BadgeImage.rectTransform.sizeDelta = imageSize;
        }
        else if (badgeSprite == MaitreBadge)
        {
            // From Maître up the sprite is shown untinted.
            BadgeImage.color = Color.white;
            imageSize.x = MaitreWidth;
            imageSize.y = MaitreHeight;
            BadgeImage.rectTransform.sizeDelta = imageSize;
        }
        else if (badgeSprite == GrandMaitreBadge)
        {
            BadgeImage.color = Color.white;
            imageSize.x = GrandMaitreWidth;
            imageSize.y = GrandMaitreHeight;
            BadgeImage.rectTransform.sizeDelta = imageSize;
        }
        else if (badgeSprite == LegendeBadge)
        {
            BadgeImage.color = Color.white;
            imageSize.x = LegendeWidth;
            imageSize.y = LegendeHeight;
            BadgeImage.rectTransform.sizeDelta = imageSize;
        }
    }
}
