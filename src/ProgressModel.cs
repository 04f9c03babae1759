/*
 * Serializable player progress: pseudo, xp, an ip and port, two money counts, dungeon and PvP win
 * and loss counts, PvP score and error.
 */
using System;

[Serializable]
public class ProgressModel
{
    public String pseudo;
    public int xp;
    public String ip;
    public int port;
    public int moneygame;
    public int moneyshop;
    public int amountvictorydungeon;
    public int amountlossdungeon;
    public int amountvictorypvp;
    public int amountlosspvp;
    public int scorepvp;
    public ErrorModel error;
}
