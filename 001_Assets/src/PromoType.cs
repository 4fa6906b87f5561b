/*
 * The promo popups of the main menu. The names are read case-insensitively from the data sheet
 * setting promo_order, so they must match its entries; Unkown (sic) is "none".
 */
public enum PromoType
{
    Unkown,
    AnimatedPack,
    Rate,
    MyDolphinShow
}
