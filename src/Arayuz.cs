/*
 * Builds the game's whole screen at runtime from uGUI objects and a built-in font, and passes
 * button presses and live-stream events on to the Oyun given to Kur. Kur must run first: every
 * panel, text and timed message is created there, and Yazi needs the font that Kur loads. The
 * game-screen canvas draws at sorting order 10 and the menu canvas at 20, above it. Goster gives
 * each Gecici message its text, colours and an end time, and Update fades the messages through
 * Sol, decays cosku and hands it to Oyun every frame. LateUpdate turns the vehicle labels toward
 * the camera.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObneRex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace Cevirme
{
    /// <summary>
    /// Oyunun ekranı: menü, kontrol kartı, damga, sayaç, plaka görüntüsü, sis perdesi, araç etiketleri ve
    /// yayıncı düğmeleri. Canlı yayın olayları da buradan oyuna girer (TestOlay). Renkler KKRenk paletinden.
    /// </summary>
    public class Arayuz : MonoBehaviour
    {
        /// <summary>
        /// Kur sets this to the instance that ran it last; it is null until then.
        /// </summary>
        public static Arayuz Ornek;

        private Oyun oyun;
        private Font font;
        private GameObject menu;
        private Text tarzYazi, kartYazi, yardimciYazi;
        private GameObject kart;
        private Text kartPlaka, kartKisi, kartOzel;
        /// <summary>
        /// KartGoster adds rows on demand and never removes them; Satirlar hides rows that a card
        /// does not use.
        /// </summary>
        private readonly List<Text> satirlar = new List<Text>();
        /// <summary>
        /// The vehicle shown on the card, or null once KartGizle hides it; Satirlar reads its
        /// kontrol list.
        /// </summary>
        private Arac kartArac;
        /// <summary>
        /// When true, Satirlar marks faulty items; KartGoster sets it from its argument and
        /// KartXray forces it on.
        /// </summary>
        private bool kartIsaretli;
        private RawImage plakaGoruntu;
        private Image sisPerde;
        private Text sayacYazi;
        private Gecici damga, cezaTL, bildirim, afis;
        private readonly List<Transform> etiketler = new List<Transform>();
        /// <summary>Son selamdan beri katılanlar ve son teşekkürden beri hediye gönderenler.</summary>
        private readonly List<string> yeniler = new List<string>(), verenler = new List<string>();
        /// <summary>
        /// Kept between 0 and 1: likes raise it with a cap of 1, and Update lowers it with a floor
        /// of 0.
        /// </summary>
        private float cosku;

        private static readonly Vector2 ORTA = new Vector2(0.5f, 0.5f), SOL_UST = new Vector2(0f, 1f), SAG_UST = new Vector2(1f, 1f);
        /// <summary>
        /// Order of the Yardimci cycle in the menu; a current value not in this list has index -1,
        /// so it moves to the first entry.
        /// </summary>
        private static readonly string[] YARDIMCI = { "kapali", "birakinca", "hep" };
        /// <summary>
        /// Maps stored option values to the Turkish spelling shown on the buttons; a value not
        /// listed is shown as it is.
        /// </summary>
        private static readonly Dictionary<string, string> GORUNEN = new Dictionary<string, string> {
            { "yagmur", "yağmur" }, { "acik", "açık" }, { "isaretli", "işaretli" }, { "kapali", "kapalı" }, { "birakinca", "bırakınca" }
        };

        /// <summary>Bir süre görünüp solan yazı: zemini, yazısı, renkleri ve bitişi.</summary>
        private class Gecici
        {
            public Image zemin;
            public Text yazi;
            /// <summary>
            /// Full colours as given to Goster; Sol scales only their alpha while the message
            /// fades.
            /// </summary>
            public Color zr, yr;
            /// <summary>
            /// Time.time at which the message has fully faded out.
            /// </summary>
            public float bitis;
        }

        /// <summary>
        /// False before Kur, because Unity's bool test on an unassigned menu is false.
        /// </summary>
        public bool MenuAcik => menu && menu.activeSelf;
        /// <summary>
        /// TestHazir sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public bool Hazir { get; private set; }
        public bool KartAcik => kart && kart.activeSelf;
        /// <summary>Fare bir düğmenin ya da panelin üstünde: Oyun.Girdi bu tıklamadan karar çıkarmaz.</summary>
        public bool FareArayuzde => EventSystem.current && EventSystem.current.IsPointerOverGameObject();

        public void Kur(Oyun o)
        {
            Ornek = this;
            oyun = o;
            font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            // Buttons need an EventSystem to receive clicks; one with the Input System UI module
            // is made only if the scene has none.
            if (!FindFirstObjectByType<EventSystem>()) new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));

            // Oyun ekranı: en altta sis perdesi (tıklamayı tutmaz), üstünde sayaç, kart, plaka, damga, yazılar, düğmeler.
            var ekran = Tuval("Ekran", 10);
            // Kutu gives the veil zero anchors and zero size, so raising anchorMax to one on the
            // next line stretches it over the whole screen.
            sisPerde = Panel(ekran, "SisPerde", Vector2.zero, Vector2.zero, Vector2.zero, KKRenk.A(KKRenk.Soluk, 0f));
            ((RectTransform)sisPerde.transform).anchorMax = Vector2.one;
            // Without this, the full-screen veil would catch every click and FareArayuzde would
            // always be true; the timed messages turn it off too, so only buttons and panels such
            // as the card and the menu count.
            sisPerde.raycastTarget = false;
            sayacYazi = Yazi(ekran, "Sayac", SOL_UST, new Vector2(30, -30), new Vector2(400, 70), 44, KKRenk.Beyaz, TextAnchor.MiddleLeft);
            sayacYazi.text = "Karar: " + oyun.sayac;

            // The base height of 150 holds the plate, person and special lines; KartGoster adds 50
            // for each check row.
            kart = Panel(ekran, "Kart", SOL_UST, new Vector2(30, -120), new Vector2(600, 150), KKRenk.A(KKRenk.Lacivert1, 0.92f)).gameObject;
            kartPlaka = Yazi(kart.transform, "Kart_Plaka", SOL_UST, new Vector2(24, -16), new Vector2(552, 64), 52, KKRenk.Beyaz, TextAnchor.MiddleLeft);
            kartPlaka.fontStyle = FontStyle.Bold;
            kartKisi = Yazi(kart.transform, "Kart_Kisi", SOL_UST, new Vector2(24, -82), new Vector2(300, 40), 30, KKRenk.Soluk, TextAnchor.MiddleLeft);
            kartOzel = Yazi(kart.transform, "Kart_Ozel", SAG_UST, new Vector2(-24, -82), new Vector2(260, 40), 30, KKRenk.Pembe, TextAnchor.MiddleRight);
            kart.SetActive(false);
            // Plaka kamerasının görüntüsü kartın yanında, 632x268 oranında.
            plakaGoruntu = Kutu(ekran, "PlakaGoruntu", SAG_UST, new Vector2(-30, -120), new Vector2(400, 170)).gameObject.AddComponent<RawImage>();
            plakaGoruntu.texture = oyun.PlakaGoruntu;
            // Stays hidden until PlakaKamerasi(true) shows it.
            plakaGoruntu.gameObject.SetActive(false);

            damga = GeciciKur(ekran, "Damga", new Vector2(0.5f, 0.6f), Vector2.zero, new Vector2(520, 170), 110);
            // Shares the stamp's anchor and sits 130 pixels below it.
            cezaTL = GeciciKur(ekran, "CezaTL", new Vector2(0.5f, 0.6f), new Vector2(0, -130), new Vector2(420, 80), 52);
            afis = GeciciKur(ekran, "Afis", new Vector2(0.5f, 0.45f), Vector2.zero, new Vector2(960, 200), 44);
            bildirim = GeciciKur(ekran, "Bildirim", new Vector2(0.5f, 0.3f), Vector2.zero, new Vector2(900, 70), 38);

            // Yayıncının düğmeleri, altta yan yana.
            UnityAction[] isler = { () => { menu.SetActive(true); Secenekler(); }, () => oyun.KameraSirasi(), Selamla, Tesekkur };
            // isler, adlar and yazilar are read by the same index, so the three arrays must keep
            // the same length and order; button i sits at x 30+262i, which makes each button 240
            // wide with 22 pixels between.
            string[] adlar = { "Menu", "Kamera", "Selamla", "Tesekkur" }, yazilar = { "Menü", "Kamera", "Selamla", "Teşekkür" };
            for (int i = 0; i < isler.Length; i++)
                Dugme(ekran, adlar[i], Vector2.zero, new Vector2(30 + i * 262, 30), new Vector2(240, 90), KKRenk.Lacivert2, isler[i]).text = yazilar[i];

            // Menü: açılışta gösterilir; seçenek düğmeleri değeri çevirip saklar, Hazır oyunu başlatır.
            var mp = Panel(Tuval("MenuEkrani", 20), "MenuPanel", Vector2.zero, Vector2.zero, Vector2.zero, KKRenk.A(KKRenk.Lacivert, 0.96f)).transform;
            ((RectTransform)mp).anchorMax = Vector2.one;
            var baslik = Yazi(mp, "Baslik", new Vector2(0.5f, 0.8f), Vector2.zero, new Vector2(900, 160), 96, KKRenk.Beyaz, TextAnchor.MiddleCenter);
            baslik.fontStyle = FontStyle.Bold;
            baslik.text = "ÇEVİRME";
            var boy = new Vector2(640, 100);
            // Any Tarz other than "yagmur" switches to "yagmur"; Secenekler then refreshes the
            // button texts.
            tarzYazi = Dugme(mp, "Tarz", ORTA, new Vector2(0, 150), boy, KKRenk.Lacivert2, () => { oyun.TarzDegis(oyun.Tarz == "yagmur" ? "acik" : "yagmur"); Secenekler(); });
            kartYazi = Dugme(mp, "Kart", ORTA, new Vector2(0, 30), boy, KKRenk.Lacivert2, () =>
            {
                // Toggles between "oku" and "isaretli" and stores the choice under the "cn_kart"
                // key.
                oyun.KartAyar = oyun.KartAyar == "oku" ? "isaretli" : "oku";
                PlayerPrefs.SetString("cn_kart", oyun.KartAyar);
                Secenekler();
            });
            yardimciYazi = Dugme(mp, "Yardimci", ORTA, new Vector2(0, -90), boy, KKRenk.Lacivert2, () =>
            {
                // Steps to the next value and wraps around: "birakinca" (index 1) becomes "hep",
                // and "hep" (index 2) becomes "kapali".
                oyun.Yardimci = YARDIMCI[(Array.IndexOf(YARDIMCI, oyun.Yardimci) + 1) % YARDIMCI.Length];
                PlayerPrefs.SetString("cn_yardimci", oyun.Yardimci);
                Secenekler();
            });
            Dugme(mp, "Hazir", ORTA, new Vector2(0, -260), new Vector2(640, 120), KKRenk.Pembe, TestHazir).text = "Hazır";
            // Holds the menu canvas, the parent of the panel, so hiding it hides the whole menu;
            // at sorting order 20 it draws over the game screen, and while open its full-screen
            // panel takes the clicks.
            menu = mp.parent.gameObject;
            Secenekler();
        }

        /// <summary>Hazır düğmesiyle aynı: menü kapanır, oyun başlar.</summary>
        public void TestHazir()
        {
            // Calling this again repeats the same steps and shows the four-second start hint once
            // more.
            menu.SetActive(false);
            Hazir = true;
            Goster(bildirim, "Başla: → geç, ← ceza", KKRenk.A(KKRenk.Lacivert2, 0.9f), KKRenk.Beyaz, 4f);
        }

        /// <summary>
        /// Rereads all three options from Oyun, so it must run after any change to them or the
        /// labels go stale.
        /// </summary>
        private void Secenekler()
        {
            tarzYazi.text = "Tarz: " + Gorunen(oyun.Tarz);
            kartYazi.text = "Kart: " + Gorunen(oyun.KartAyar);
            yardimciYazi.text = "Yardımcı: " + Gorunen(oyun.Yardimci);
        }
        private static string Gorunen(string d) => GORUNEN.TryGetValue(d, out var g) ? g : d;

        private void Update()
        {
            // Sol returns at once for hidden messages, so only the visible ones are faded.
            Sol(damga); Sol(cezaTL); Sol(afis); Sol(bildirim);
            // Coşku saniyede 0,03 söner; tam coşku yarım dakikada biter.
            cosku = Mathf.Max(0f, cosku - Time.deltaTime * 0.03f);
            // Passed on every frame, also after it has reached zero.
            oyun.Cosku(cosku);
        }
        private void LateUpdate()
        {
            // Etiketler kameraya döner; aracıyla silinenler listeden çıkar.
            etiketler.RemoveAll(t => !t);
            // The RemoveAll above runs first: Unity reports a destroyed Transform as false, so
            // labels whose vehicle was destroyed leave the list before their rotation is set.
            var kam = oyun.Kamera.transform.position;
            // Forward points from the camera to the label, which is the way a world-space canvas
            // must face to read the right way round from the camera.
            foreach (var t in etiketler) t.rotation = Quaternion.LookRotation(t.position - kam);
        }

        // ---------------- kart ----------------
        public void KartGoster(Arac a, bool isaretli)
        {
            // Existing rows are reused and only the missing ones are made, with row i at y
            // -134-50i; with three check items the card is 300 high and the last row ends at -280.
            kartArac = a;
            kartIsaretli = isaretli;
            kartPlaka.text = a.plaka;
            // A vehicle with no kisi gets an empty name line.
            kartKisi.text = a.kisi != null ? a.kisi.Ad : "";
            kartOzel.text = a.ozel?.etiket ?? "";
            while (satirlar.Count < a.kontrol.Count)
                satirlar.Add(Yazi(kart.transform, "Kart_Satir" + (satirlar.Count + 1), SOL_UST, new Vector2(24, -134 - satirlar.Count * 50), new Vector2(552, 46), 34, KKRenk.Beyaz, TextAnchor.MiddleLeft));
            ((RectTransform)kart.transform).sizeDelta = new Vector2(600, 150 + a.kontrol.Count * 50);
            Satirlar();
            kart.SetActive(true);
        }
        public void KartGizle(bool gizle)
        {
            // Does nothing when gizle is false or the card is already hidden; clearing kartArac
            // keeps KartXray from redrawing a hidden card.
            if (!gizle || !kart.activeSelf) return;
            kart.SetActive(false);
            kartArac = null;
        }
        public void KartXray()
        {
            // The flag is set even when no card is shown; the next KartGoster replaces it with its
            // own argument.
            kartIsaretli = true;
            if (kartArac) Satirlar();
        }
        /// <summary>Kalem başına bir satır; işaretliyse kusurlu satırlar pembe ve × ile.</summary>
        private void Satirlar()
        {
            var l = kartArac.kontrol;
            for (int i = 0; i < satirlar.Count; i++)
            {
                // Rows past the item count are hidden, so a shorter list shown after a longer one
                // leaves no stale lines.
                satirlar[i].gameObject.SetActive(i < l.Count);
                if (i >= l.Count) continue;
                // A faulty item is marked only while marking is on; otherwise it looks like any
                // other row.
                bool isaret = kartIsaretli && l[i].kotu;
                satirlar[i].color = isaret ? KKRenk.Pembe : KKRenk.Beyaz;
                satirlar[i].text = (isaret ? "× " : "") + l[i].ad + ": " + l[i].deger;
            }
        }
        public void PlakaKamerasi(bool acik) => plakaGoruntu.gameObject.SetActive(acik);

        // ---------------- damga, sayaç, ceza ----------------
        public void Damga(string tur, string yazi)
        {
            // GEÇ lacivert zeminde beyaz, CEZA pembe zeminde beyaz, HATA beyaz zeminde pembe.
            var z = tur == "gec" ? KKRenk.Lacivert2 : tur == "ceza" ? KKRenk.Pembe : KKRenk.Beyaz;
            // The stamp stays for 1.6 seconds, and it fades during the last 0.4 of them.
            Goster(damga, yazi, z, tur == "hata" ? KKRenk.Pembe : KKRenk.Beyaz, 1.6f);
        }
        public void Sayac(int n) => sayacYazi.text = "Karar: " + n;
        /// <summary>Binler noktayla: 2719 → "2.719 TL".</summary>
        public void CezaTL(Arac a, int tl) => Goster(cezaTL, tl.ToString("#,0", CultureInfo.InvariantCulture).Replace(',', '.') + " TL", KKRenk.Lacivert, KKRenk.Pembe, 2f);
        /// <summary>
        /// k from 0 to 1 gives a veil alpha from 0 to 0.5, so k = 1 makes the veil half opaque.
        /// </summary>
        public void Sis(float k) => sisPerde.color = KKRenk.A(KKRenk.Soluk, 0.5f * k);

        /// <summary>Aracın üstünde izleyicinin adı; dünya tuvali aracın çocuğu, araçla silinir.</summary>
        public void AracEtiketi(Arac a)
        {
            // Needs a.kisi and a.etiketYeri to be set, because both are read here. At scale 0.01
            // the 400×70 pixel canvas is 4 by 0.7 world units at etiketYeri, and layer 5 is
            // Unity's UI layer.
            var t = new GameObject("Etiket", typeof(RectTransform), typeof(Canvas)) { layer = 5 };
            t.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var r = (RectTransform)t.transform;
            r.SetParent(a.etiketYeri, false);
            r.sizeDelta = new Vector2(400, 70);
            r.localScale = Vector3.one * 0.01f;
            Yazi(r, "Etiket", ORTA, Vector2.zero, new Vector2(400, 70), 44, KKRenk.Beyaz, TextAnchor.MiddleCenter).text = a.kisi.Ad;
            etiketler.Add(r);
        }

        // ---------------- yayın olayları ----------------
        public void Selamla()
        {
            // Shows the names collected since the last greeting and then clears them, so the next
            // greeting names only newer joiners; with ten names, Adlar gives the first eight
            // followed by " +2".
            Goster(afis, yeniler.Count > 0 ? "Hoş geldiniz " + Adlar(yeniler) + "!" : "Hoş geldiniz!", KKRenk.Pembe, KKRenk.Beyaz, 5f);
            yeniler.Clear();
        }
        public void Tesekkur()
        {
            // Works like Selamla for gift givers.
            Goster(afis, verenler.Count > 0 ? "Teşekkürler " + Adlar(verenler) + "!" : "Teşekkürler!", KKRenk.Lacivert2, KKRenk.Pembe, 5f);
            verenler.Clear();
        }
        /// <summary>İlk sekiz ad, gerisi sayıyla: "a, b, ... +5".</summary>
        private static string Adlar(List<string> l) => string.Join(", ", l.Take(8)) + (l.Count > 8 ? " +" + (l.Count - 8) : "");

        /// <summary>Canlı yayın olayı: yorum katılır, hediye eylemi başlatır, beğeni coşkuyu artırır, takip ve paylaşım yazılır.</summary>
        public void TestOlay(KKOlay o)
        {
            // Events are told apart by their Tur string; any other type is ignored.
            string ad = o.Kisi.Ad;
            var zemin = KKRenk.A(KKRenk.Lacivert2, 0.9f);
            switch (o.Tur)
            {
                case "chat":
                    // Katil's result decides whether the person counts as new for the next
                    // Selamla.
                    if (oyun.Katil(o.Kisi)) yeniler.Add(ad);
                    break;
                case "gift":
                    // Bilinmeyen hediyenin eylemi yok (null): HediyeEylemi kısa bir selektör yapar.
                    var e = KKAyar.Eylem(o.HediyeAd);
                    oyun.HediyeEylemi(e, o.Adet, o.Kisi);
                    // Called for every gift, with the sender's Id.
                    oyun.HediyeIsik(o.Kisi.Id);
                    if (!verenler.Contains(ad)) verenler.Add(ad);
                    // Uses the action's display name, or the gift's own name when EylemAdi gives
                    // null.
                    Goster(bildirim, ad + ": " + (Oyun.EylemAdi(e) ?? o.HediyeAd), zemin, KKRenk.Beyaz, 4f);
                    break;
                // 30 likes add 0.3 to cosku, and 250 likes from zero stop at 1.
                case "like":
                    // 100 beğeni coşkuyu doldurur.
                    cosku = Mathf.Min(1f, cosku + o.Adet / 100f);
                    break;
                case "follow": Goster(bildirim, ad + " takip etti", zemin, KKRenk.Beyaz, 4f); break;
                case "share": Goster(bildirim, ad + " paylaştı", zemin, KKRenk.Beyaz, 4f); break;
            }
        }

        // ---------------- yapı ----------------
        private static void Goster(Gecici g, string s, Color zr, Color yr, float sure)
        {
            // The end time is now plus sure, and the call to Sol at once gives the message its
            // colours in this frame instead of waiting for Update; for any sure over 0.4, k starts
            // at 1.
            g.zr = zr; g.yr = yr; g.bitis = Time.time + sure;
            g.zemin.gameObject.SetActive(true);
            g.yazi.text = s;
            Sol(g);
        }
        private static void Sol(Gecici g)
        {
            // Hidden messages are skipped, so a message is faded only between Goster and its end
            // time.
            if (!g.zemin.gameObject.activeSelf) return;
            // Son 0,4 sn'de solar; bitince yazı silinir, zemin gizlenir.
            float k = Mathf.Clamp01((g.bitis - Time.time) / 0.4f);
            // k stays 1 until the last 0.4 seconds and then falls linearly, reaching 0.5 with 0.2
            // seconds left; it scales the colour's own alpha, so a background set at 0.9 fades
            // from 0.9, not from 1.
            g.zemin.color = KKRenk.A(g.zr, g.zr.a * k);
            g.yazi.color = KKRenk.A(g.yr, g.yr.a * k);
            // Once k reaches 0, the text is cleared and the background is hidden, which ends the
            // fading for this message.
            if (k > 0f) return;
            g.yazi.text = "";
            g.zemin.gameObject.SetActive(false);
        }
        /// <summary>Zemin ve aynı adlı yazı; tıklamayı tutmaz, gizli başlar.</summary>
        private Gecici GeciciKur(Transform ust, string ad, Vector2 capa, Vector2 poz, Vector2 boy, int boyut)
        {
            // Both colours stay clear until Goster gives real ones.
            var g = new Gecici { zemin = Panel(ust, ad, capa, poz, boy, Color.clear) };
            g.yazi = Yazi(g.zemin.transform, ad, ORTA, Vector2.zero, boy, boyut, Color.clear, TextAnchor.MiddleCenter);
            g.yazi.fontStyle = FontStyle.Bold;
            // Messages never catch clicks, so they never make FareArayuzde true.
            g.zemin.raycastTarget = g.yazi.raycastTarget = false;
            g.zemin.gameObject.SetActive(false);
            return g;
        }
        /// <summary>Ekran tuvali (üstteki düğmeleri tıklatan ışın atıcısıyla).</summary>
        private static Transform Tuval(string ad, int sira)
        {
            // Overlay canvases draw over the scene, and a higher sortingOrder draws on top.
            var g = new GameObject(ad, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)) { layer = 5 };
            var c = g.GetComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            c.sortingOrder = sira;
            return g.transform;
        }
        /// <summary>Çapa, pivot aynı noktada; poz ve boy piksel.</summary>
        private static RectTransform Kutu(Transform ust, string ad, Vector2 capa, Vector2 poz, Vector2 boy)
        {
            var g = new GameObject(ad, typeof(RectTransform)) { layer = 5 };
            var r = (RectTransform)g.transform;
            r.SetParent(ust, false);
            // Because the pivot equals the anchor, poz is the offset between the same corner of
            // the box and of the parent: SOL_UST with (30, -30) puts the box's top-left 30 pixels
            // right of and 30 pixels below the parent's top-left.
            r.anchorMin = r.anchorMax = r.pivot = capa;
            r.anchoredPosition = poz;
            r.sizeDelta = boy;
            return r;
        }
        private static Image Panel(Transform ust, string ad, Vector2 capa, Vector2 poz, Vector2 boy, Color renk)
        {
            var i = Kutu(ust, ad, capa, poz, boy).gameObject.AddComponent<Image>();
            i.color = renk;
            return i;
        }
        /// <summary>
        /// Reads the font field, so it works only after Kur has loaded the font.
        /// </summary>
        private Text Yazi(Transform ust, string ad, Vector2 capa, Vector2 poz, Vector2 boy, int boyut, Color renk, TextAnchor hiza)
        {
            var t = Kutu(ust, ad, capa, poz, boy).gameObject.AddComponent<Text>();
            t.font = font;
            t.fontSize = boyut;
            t.color = renk;
            t.alignment = hiza;
            return t;
        }
        /// <summary>Zeminli düğme; yazısı aynı adla çocuğunda, dönen odur.</summary>
        private Text Dugme(Transform ust, string ad, Vector2 capa, Vector2 poz, Vector2 boy, Color zemin, UnityAction tik)
        {
            var p = Panel(ust, ad, capa, poz, boy, zemin);
            // The Button sits on the background panel; the returned Text lets the caller set the
            // label, as Kur does through .text.
            p.gameObject.AddComponent<Button>().onClick.AddListener(tik);
            return Yazi(p.transform, ad, ORTA, Vector2.zero, boy, 40, KKRenk.Beyaz, TextAnchor.MiddleCenter);
        }
    }
}
