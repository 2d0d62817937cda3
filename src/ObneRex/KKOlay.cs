namespace ObneRex
{
    /// <summary>
    /// One stream event: Tur is "chat", "gift", "like", "follow" or "share"; Metin is the chat text,
    /// HediyeAd, Adet and Jeton the gift's name, count and coins (Adet is also the like count).
    /// </summary>
    public class KKOlay
    {
        public string Tur;
        public string Metin;
        public string HediyeAd;
        public int Adet;
        public int Jeton;
        public KKKisi Kisi;
    }
}
