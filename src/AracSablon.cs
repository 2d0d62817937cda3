/*
 * Builds a per-vehicle-type template once and caches it by type string, measuring everything in
 * the root's local space of a temporary copy of the model. `Al` is the entry point: it measures
 * the overall bounds, finds headlight points, brake-light regions, the rear axle, a motorcycle
 * plate spot and the suv front-plate offset, then destroys the copy. `StopKur` also builds mesh
 * copies that move non-lamp "Stop" triangles into an extra submesh. `Yerel` converts renderer
 * bounds into root space for all of these. `TekerEkseni` is independent: it estimates a wheel's
 * spin axis from vertices, refined by `EksenSec` and scored by `Yalpa`.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cevirme
{
/// <summary>
/// Menü araçlarının şablonu — modelden bir kere sökülür, klonlar buradan kopyalar.
/// Boyutlar modelin kendisinden; far noktaları "Far" malzemeli mesh parçalarından.
/// </summary>
public class AracSablon
{
	static readonly Dictionary<int, Vector3> eksenOnbellek = new Dictionary<int, Vector3>();

	/// Tekerlek mesh'lerinin dönme eksenini noktalarından buluyor; sonuç mesh ve isim
	/// başına önbellekte tutuluyor.
	public static Vector3 TekerEkseni(Transform t, Transform kok)
	{
		// Fallback axis: the root's right direction in the wheel parent's space. This needs t to
		// have a parent.
		Vector3 varsayilan = t.parent.InverseTransformDirection(kok.right).normalized;
		MeshFilter[] mfs = t.GetComponentsInChildren<MeshFilter>();
		if (mfs.Length == 0 || !mfs[0].sharedMesh) return varsayilan;
		int anahtar = mfs[0].sharedMesh.GetInstanceID() * 31 + t.name.GetHashCode();
		Vector3 e;
		if (!eksenOnbellek.TryGetValue(anahtar, out e))
		{
			e = Quaternion.Inverse(t.localRotation) * varsayilan;
			List<Vector3> ham = new List<Vector3>();
			foreach (MeshFilter mf in mfs)
			{
				Mesh m = mf.sharedMesh;
				if (!m || !m.isReadable) continue;
				Vector3[] vs = m.vertices;
				// Sampling step. For example, 1500 vertices gives a step of 2 and 750 samples, so
				// each mesh contributes roughly 600 to 1200 points.
				int adim = Mathf.Max(1, vs.Length / 600);
				Matrix4x4 mx = t.worldToLocalMatrix * mf.transform.localToWorldMatrix;
				for (int i = 0; i < vs.Length; i += adim) ham.Add(mx.MultiplyPoint3x4(vs[i]));
			}
			// With 50 points or fewer, the starting guess is cached unchanged.
			if (ham.Count > 50) e = EksenSec(ham, e);
			eksenOnbellek[anahtar] = e;
		}
		Vector3 r = (t.localRotation * e).normalized;
		// The sign is flipped so the axis always has a non-negative dot product with the root's
		// right direction.
		return Vector3.Dot(r, varsayilan) < 0f ? -r : r;
	}

	/// Noktalar `ax` etrafında 72°'lik adımlarla döndürülünce sınır kutusunun en çok ne
	/// kadar oynadığı; gerçek dönme ekseninde sıfıra yakın.
	static float Yalpa(List<Vector3> pts, Vector3 ax)
	{
		// Reference box of the unrotated points. The rotations below are about an axis through the
		// origin of the points' frame, so an axis off the wheel centre also scores badly.
		Vector3 kkose = Vector3.positiveInfinity, bkose = Vector3.negativeInfinity;
		foreach (Vector3 p in pts) { kkose = Vector3.Min(kkose, p); bkose = Vector3.Max(bkose, p); }
		float en = 0f;
		// Four rotations: 72°, 144°, 216° and 288°.
		for (int k = 1; k < 5; k++)
		{
			Quaternion q = Quaternion.AngleAxis(k * 72f, ax);
			Vector3 kk = Vector3.positiveInfinity, bk = Vector3.negativeInfinity;
			foreach (Vector3 p in pts)
			{
				Vector3 d = q * p;
				kk = Vector3.Min(kk, d);
				bk = Vector3.Max(bk, d);
			}
			Vector3 ds = kk - kkose, dt = bk - bkose;
			en = Mathf.Max(en, Mathf.Max(Mathf.Max(Mathf.Abs(ds.x), Mathf.Abs(ds.y), Mathf.Abs(ds.z)),
				Mathf.Max(Mathf.Abs(dt.x), Mathf.Abs(dt.y), Mathf.Abs(dt.z))));
		}
		return en;
	}

	/// <summary>
	/// Picks the better of the old axis and a covariance estimate, then refines it by hill-climbing
	/// on `Yalpa`.
	/// </summary>
	static Vector3 EksenSec(List<Vector3> pts, Vector3 eski)
	{
		eski.Normalize();
		float eskiS = Yalpa(pts, eski);
		// The old axis is accepted as-is when its wobble is already below 1.5 mm.
		if (eskiS < 0.0015f) return eski;
		Vector3 m = Vector3.zero;
		foreach (Vector3 p in pts) m += p;
		m /= pts.Count;
		float xx = 0, xy = 0, xz = 0, yy = 0, yz = 0, zz = 0;
		foreach (Vector3 q in pts)
		{
			Vector3 d = q - m;
			xx += d.x * d.x; xy += d.x * d.y; xz += d.x * d.z;
			yy += d.y * d.y; yz += d.y * d.z; zz += d.z * d.z;
		}
		// Power iteration on trace·I − covariance converges to the direction in which the points
		// spread least. For a disc-shaped wheel, that is its spin axis.
		float iz = xx + yy + zz;
		Vector3 v = eski;
		for (int i = 0; i < 200; i++)
			v = new Vector3(
				iz * v.x - (xx * v.x + xy * v.y + xz * v.z),
				iz * v.y - (xy * v.x + yy * v.y + yz * v.z),
				iz * v.z - (xz * v.x + yz * v.y + zz * v.z)).normalized;
		// Flipped to agree with the old axis before scoring.
		if (Vector3.Dot(v, eski) < 0f) v = -v;
		Vector3 en = eski;
		float enS = eskiS;
		float vs = Yalpa(pts, v);
		if (vs < enS) { en = v; enS = vs; }
		// Two perpendicular tilt directions. Up is swapped for forward when the axis is nearly
		// vertical and the cross product would vanish.
		Vector3 d2 = Vector3.Cross(en, Vector3.up);
		if (d2.sqrMagnitude < 1e-4f) d2 = Vector3.Cross(en, Vector3.forward);
		d2.Normalize();
		Vector3 d3 = Vector3.Cross(en, d2).normalized;
		// Step sizes 1°, 0.5°, 0.25°, 0.125°, 0.0625° and 0.03125°. Each size repeats until no
		// tilt improves the score by more than 1e-5.
		for (float ad = 1f; ad > 0.03f; ad *= 0.5f)
		{
			bool gitti = true;
			while (gitti)
			{
				gitti = false;
				foreach (Vector3 dir in new[] { d2, -d2, d3, -d3 })
				{
					Vector3 aday = (Quaternion.AngleAxis(ad, dir) * en).normalized;
					float s = Yalpa(pts, aday);
					if (s < enS - 1e-5f) { en = aday; enS = s; gitti = true; }
				}
			}
		}
		// The new axis is kept only on a clear gain. For example, an old wobble of 0.01 needs the
		// new one below 0.006.
		return enS < eskiS * 0.6f ? en : eski;
	}

	public string tip;
	public GameObject model;
	/// <summary>
	/// Length and width are box sizes, but `yukseklik` is the top y measured from the root origin.
	/// </summary>
	public float uzunluk, genislik, yukseklik;
	/// <summary>
	/// Set when any renderer uses a material named "Cam".
	/// </summary>
	public bool cam;
	public bool motor;
	/// <summary>
	/// Centre of the rearmost wheel's bounds, in root-local space.
	/// </summary>
	public Vector3 arkaAks;
	/// Motor plakası arka tekerin yerinden ölçülüyor.
	public Vector3 motorPlakaYer;
	public bool plakaEkle;
	/// Suvun ön plakasının yuvasına göre kayması.
	public Vector3 onPlakaKayma;

	public readonly List<Vector3> farlar = new List<Vector3>();
	/// <summary>
	/// x and y are the region centre, z is its rearmost depth, and w is 0 for the largest region
	/// and 1 for a second one.
	/// </summary>
	public readonly List<Vector4> stoplar = new List<Vector4>();
	/// <summary>
	/// Maps each original shared mesh to its copy, which has one extra submesh.
	/// </summary>
	public readonly Dictionary<Mesh, Mesh> stopBolunmus = new Dictionary<Mesh, Mesh>();

	static readonly Dictionary<string, AracSablon> hepsi = new Dictionary<string, AracSablon>();

	public static AracSablon Al(string tip)
	{
		// Only successful builds are cached, so a missing model is looked up again on every call.
		if (hepsi.TryGetValue(tip, out var s)) return s;
		GameObject m = Varliklar.O.Arac(tip);
		if (!m) return null;
		s = new AracSablon { tip = tip, model = m, motor = tip.StartsWith("motor") };

		// Position does not matter, because every measurement is taken relative to the copy's own
		// root.
		GameObject ek = Object.Instantiate(m, new Vector3(0, -500, 0), Quaternion.identity);
		Transform a = ek.transform;
		// If the model has no renderers, the bounds stay zero-sized at the origin.
		Bounds ham = new Bounds();
		bool ilk = true;
		foreach (Renderer r in ek.GetComponentsInChildren<Renderer>())
		{
			Bounds b = Yerel(r, a);
			if (ilk) { ham = b; ilk = false; }
			else ham.Encapsulate(b);
			foreach (Material mt in r.sharedMaterials)
				if (mt && mt.name == "Cam") s.cam = true;
		}
		s.uzunluk = ham.size.z;
		s.genislik = ham.size.x;
		s.yukseklik = ham.max.y;

		// Farlar: "Far" malzemeli alt mesh'lerin noktalarından.
		foreach (MeshFilter mf in ek.GetComponentsInChildren<MeshFilter>())
		{
			Renderer r = mf.GetComponent<Renderer>();
			if (!r) continue;
			Material[] mtl = r.sharedMaterials;
			Mesh msh = mf.sharedMesh;
			if (!msh) continue;
			// Only indices that have both a material and a submesh are examined.
			for (int i = 0; i < mtl.Length && i < msh.subMeshCount; i++)
			{
				if (!mtl[i] || mtl[i].name != "Far") continue;
				Matrix4x4 mx = a.worldToLocalMatrix * mf.transform.localToWorldMatrix;
				List<Vector3> dm = new List<Vector3>();
				if (msh.isReadable)
				{
					Vector3[] vs = msh.vertices;
					// The HashSet removes vertices that several triangles share.
					foreach (int k in new HashSet<int>(msh.GetTriangles(i))) dm.Add(mx.MultiplyPoint3x4(vs[k]));
				}
				if (dm.Count == 0) continue;
				Bounds b = new Bounds(dm[0], Vector3.zero);
				foreach (Vector3 p in dm) b.Encapsulate(p);
				// A panel narrower than 0.6 counts as one lamp: its x/y centre at its frontmost z.
				if (b.size.x < 0.6f)
					s.farlar.Add(new Vector3(b.center.x, b.center.y, b.max.z));
				else if (tip == "tofas")
					// Panelin iki ucu far ışıkları.
					{ s.farlar.Add(new Vector3(b.min.x + 0.1f, b.center.y, b.max.z)); s.farlar.Add(new Vector3(b.max.x - 0.1f, b.center.y, b.max.z)); }
				else
					s.farlar.AddRange(FarNoktalari(dm, b.center.x));
			}
		}
		StopKur(s, ek.transform);

		// Arka aks: en gerideki Teker_A.
		Transform arka = null; float arkaZ = float.MaxValue;
		// The lowest local z marks the rearmost wheel.
		foreach (var t in ek.GetComponentsInChildren<Transform>())
			if (t.name.StartsWith("Teker_A"))
			{
				Vector3 z = a.InverseTransformPoint(t.position);
				if (z.z < arkaZ) { arkaZ = z.z; arka = t; }
			}
		if (arka)
		{
			// `Substring(6)` drops the six-character "Teker_" prefix, so "Teker_A1" looks for a
			// child "TL_A1".
			Transform tl = arka.Find("TL_" + arka.name.Substring(6));
			Renderer r = (tl ? tl : arka).GetComponentInChildren<Renderer>();
			// Only the centre is used, so the 0.6 fallback box just places the axle at the wheel
			// pivot.
			Bounds b = r ? Yerel(r, a) : new Bounds(a.InverseTransformPoint(arka.position), Vector3.one * 0.6f);
			s.arkaAks = b.center;
		}
		if (s.motor)
		{
			bool plakali = false;
			foreach (Renderer r in ek.GetComponentsInChildren<Renderer>())
				foreach (Material mt in r.sharedMaterials)
					if (mt && mt.name == "Plaka") plakali = true;
			// A plate spot is computed only when the model has no "Plaka" material and a rear
			// wheel was found.
			if (!plakali && arka)
			{
				Transform tl = arka.Find("TL_" + arka.name.Substring(6));
				Renderer r = (tl ? tl : arka).GetComponentInChildren<Renderer>();
				if (r)
				{
					Bounds b = Yerel(r, a);
					float k = b.extents.y;
					// Offsets scale with the wheel's half-height. For a 0.3 half-height, the plate
					// sits 0.204 above and 0.24 behind the wheel centre.
					s.motorPlakaYer = new Vector3(b.center.x, b.center.y + k * 0.68f, b.center.z - k * 0.8f);
					s.plakaEkle = true;
				}
			}
		}
		if (tip == "suv")
			s.onPlakaKayma = PlakaYuvasi(ek.transform, 0.1f);
		// Unity defers Destroy to the end of the frame. All data has already been copied out.
		Object.Destroy(ek);
		hepsi[tip] = s;
		return s;
	}

	/// Stop lambaları: "Stop" malzemeli alt mesh'lerin iki yandaki noktaları ızgara
	/// hücrelerine toplanıp bitişik bölgelere ayrılıyor; her yanda en büyük bir ya da iki
	/// bölge stop sayılıyor. Bu bölgelerin ve ortanın dışında kalan üçgenler mesh'in
	/// kopyasında ayrı bir alt mesh'e taşınıyor.
	static void StopKur(AracSablon s, Transform kok)
	{
		// Records each filter, submesh index and transform, so the split below can reuse them.
		List<(MeshFilter mf, int i, Matrix4x4 mx)> stopMeshleri = new List<(MeshFilter, int, Matrix4x4)>();
		// [yan] → o yandaki stop noktaları.
		List<Vector3>[] yz = new List<Vector3>[] { new List<Vector3>(), new List<Vector3>() };
		foreach (MeshFilter mf in kok.GetComponentsInChildren<MeshFilter>())
		{
			Renderer r = mf.GetComponent<Renderer>();
			Mesh m = mf.sharedMesh;
			if (!r || !m || !m.isReadable) continue;
			// Tekerlerin altındaki mesh'ler atlanıyor.
			bool teker = false;
			// Walks up to the root, so lamps anywhere under a wheel hierarchy are ignored.
			for (Transform t = mf.transform; t && t != kok; t = t.parent)
				if (t.name.StartsWith("Teker_")) { teker = true; break; }
			if (teker) continue;
			Material[] mt = r.sharedMaterials;
			Matrix4x4 mx = kok.worldToLocalMatrix * mf.transform.localToWorldMatrix;
			Vector3[] vs = m.vertices;
			for (int i = 0; i < mt.Length && i < m.subMeshCount; i++)
			{
				if (!mt[i] || mt[i].name != "Stop") continue;
				stopMeshleri.Add((mf, i, mx));
				foreach (int k in new HashSet<int>(m.GetTriangles(i)))
				{
					Vector3 p = mx.MultiplyPoint3x4(vs[k]);
					// Points within 0.22 of the centre line are dropped. x < 0 goes to side 0,
					// anything else to side 1.
					if (Mathf.Abs(p.x) > 0.22f) yz[p.x < 0 ? 0 : 1].Add(p);
				}
			}
		}
		// Marks every grid cell that ended up inside a chosen stop region, keyed by side.
		HashSet<(int y, int cx, int cy)> gizli = new HashSet<(int y, int cx, int cy)>();
		for (int y = 0; y < 2; y++)
		{
			List<Vector3> nokta = yz[y];
			// Sides with fewer than four points get no stop.
			if (nokta.Count < 4) continue;
			const float h = 0.04f; // ızgara hücresi
			Dictionary<(int, int), List<Vector3>> hucre = new Dictionary<(int, int), List<Vector3>>();
			foreach (Vector3 p in nokta)
			{
				var c = (Mathf.FloorToInt(p.x / h), Mathf.FloorToInt(p.y / h));
				if (!hucre.TryGetValue(c, out var l)) hucre[c] = l = new List<Vector3>();
				l.Add(p);
			}
			HashSet<(int, int)> bu = new HashSet<(int, int)>();
			List<List<(int, int)>> bolgeler = new List<List<(int, int)>>();
			// Flood fill over 8-connected occupied cells. Each cell joins exactly one region.
			foreach (var c0 in hucre.Keys)
			{
				if (bu.Contains(c0)) continue;
				Stack<(int, int)> ya = new Stack<(int, int)>();
				ya.Push(c0); bu.Add(c0);
				List<(int, int)> bolge = new List<(int, int)>();
				while (ya.Count > 0)
				{
					var c = ya.Pop();
					bolge.Add(c);
					for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 1; dy++)
					{
						var d = (c.Item1 + dx, c.Item2 + dy);
						if (hucre.ContainsKey(d) && bu.Add(d)) ya.Push(d);
					}
				}
				bolgeler.Add(bolge);
			}
			// Regions are sorted largest first by cell count.
			bolgeler.Sort((a, b) => b.Count.CompareTo(a.Count));
			for (int i = 0; i < bolgeler.Count && i < 2; i++)
			{
				List<(int, int)> bolge = bolgeler[i];
				// İkinci bölge ancak birincinin %60'ı kadarsa ayrı stop sayılıyor.
				if (i == 1 && bolge.Count < bolgeler[0].Count * 0.6f) break;
				// This local `mx` is a float centre, distinct from the matrix `mx` elsewhere.
				float mx = 0, my = 0; // bölgenin ortası
				List<Vector3> mem = new List<Vector3>();
				foreach (var c in bolge)
				{
					// Cell centres are averaged, so the centre is unweighted by how many points
					// each cell holds.
					mx += (c.Item1 + 0.5f) * h; my += (c.Item2 + 0.5f) * h;
					mem.AddRange(hucre[c]);
					gizli.Add((y, c.Item1, c.Item2));
				}
				mx /= bolge.Count; my /= bolge.Count;
				float arkaZ = float.MaxValue; // ortaya yakın noktaların en geri z'si
				foreach (Vector3 p in mem)
					if (new Vector2(p.x - mx, p.y - my).magnitude < 0.07f) arkaZ = Mathf.Min(arkaZ, p.z);
				if (arkaZ == float.MaxValue) foreach (Vector3 p in mem) arkaZ = Mathf.Min(arkaZ, p.z);
				s.stoplar.Add(new Vector4(mx, my, arkaZ, i));
			}
		}
		if (s.stoplar.Count == 0) return;
		int alinan = 0;
		foreach (var grp in stopMeshleri.GroupBy(x => x.mf.sharedMesh))
		{
			Mesh m = grp.Key;
			if (s.stopBolunmus.ContainsKey(m)) continue;
			Vector3[] vs = m.vertices;
			List<int> yeni = new List<int>();
			Dictionary<int, int[]> diger = new Dictionary<int, int[]>();
			foreach (var (filtre, i, mx) in grp)
			{
				// A shared mesh is split once: the first filter of each submesh decides it.
				if (diger.ContainsKey(i)) continue;
				int[] t = m.GetTriangles(i);
				List<int> kaldi = new List<int>();
				for (int j = 0; j + 2 < t.Length; j += 3)
				{
					bool stop = false;
					for (int k = 0; k < 3 && !stop; k++)
					{
						Vector3 p = mx.MultiplyPoint3x4(vs[t[j + k]]);
						// A triangle stays in its submesh if any vertex is near the centre line or
						// inside a chosen stop cell. Otherwise it moves to the new submesh.
						stop = Mathf.Abs(p.x) <= 0.22f || gizli.Contains((p.x < 0 ? 0 : 1, Mathf.FloorToInt(p.x / 0.04f), Mathf.FloorToInt(p.y / 0.04f)));
					}
					(stop ? kaldi : yeni).AddRange(new[] { t[j], t[j + 1], t[j + 2] });
				}
				diger[i] = kaldi.ToArray();
			}
			// No copy is made when nothing would move, or when every triangle would move and the
			// stop submeshes would end up empty.
			if (yeni.Count == 0) continue;
			if (diger.Values.All(k => k.Length == 0)) continue;
			Mesh b = Object.Instantiate(m);
			b.name = m.name + "_stop";
			b.lodCount = 1;
			// Moved triangles go into an appended submesh at index `m.subMeshCount`.
			b.subMeshCount = m.subMeshCount + 1;
			foreach (var kv in diger) b.SetTriangles(kv.Value, kv.Key);
			b.SetTriangles(yeni, m.subMeshCount);
			s.stopBolunmus[m] = b;
			// Counts moved triangles for the log line.
			alinan += yeni.Count / 3;
		}
		Debug.Log($"[cevirme] {s.tip} stop: {string.Join(" | ", s.stoplar.Select(p => $"x{p.x:0.00} y{p.y:0.00} z{p.z:0.00}{(p.w > 0 ? " ek" : "")}"))} reflektör üçgen {alinan}");
	}

	/// <summary>
	/// Returns how far the front-plate slot's centre should shift: down by `asagi`, and in z onto
	/// the surrounding bodywork.
	/// </summary>
	static Vector3 PlakaYuvasi(Transform kok, float asagi)
	{
		Transform yuva = null;
		foreach (Transform t in kok.GetComponentsInChildren<Transform>())
			if (t.name == "Plaka_On") { yuva = t; break; }
		Renderer r = yuva ? yuva.GetComponent<Renderer>() : null;
		// Without a "Plaka_On" renderer the offset is zero.
		if (!r) return Vector3.zero;
		Bounds b = Yerel(r, kok);
		Vector3 m = b.center; m.y -= asagi;
		// Search window: 95% of the slot's half-width and 90% of its half-height around the
		// lowered centre.
		float dx = b.extents.x * 0.95f, dy = b.extents.y * 0.9f, arka = float.NegativeInfinity;
		foreach (MeshFilter mf in kok.GetComponentsInChildren<MeshFilter>())
		{
			if (mf.transform == yuva) continue;
			Renderer rr = mf.GetComponent<Renderer>();
			if (!rr || !mf.sharedMesh || !mf.sharedMesh.isReadable) continue;
			Mesh mesh = mf.sharedMesh;
			Vector3[] vs = mesh.vertices;
			Material[] mlar = rr.sharedMaterials;
			Matrix4x4 mx = kok.worldToLocalMatrix * mf.transform.localToWorldMatrix;
			for (int i = 0; i < mesh.subMeshCount && i < mlar.Length; i++)
			{
				if (mlar[i] && mlar[i].name == "Plaka") continue;
				foreach (int k in new HashSet<int>(mesh.GetTriangles(i)))
				{
					Vector3 p = mx.MultiplyPoint3x4(vs[k]);
					// Vertices more than 1.5 in front of the slot's centre are ignored. The
					// frontmost remaining z wins.
					if (Mathf.Abs(p.x - m.x) < dx && Mathf.Abs(p.y - m.y) < dy && p.z < b.center.z + 1.5f)
						arka = Mathf.Max(arka, p.z);
				}
			}
		}
		// If no vertex qualified, only the y shift remains.
		if (!float.IsNegativeInfinity(arka)) m.z = arka + 0.006f;
		Debug.Log($"[cevirme] suv ön plaka {b.center} → {m}");
		return m - b.center;
	}

	/// Renderer'ın sınır kutusunu `kok`un yerel uzayına taşıyor.
	internal static Bounds Yerel(Renderer r, Transform kok)
	{
		MeshFilter mf = r.GetComponent<MeshFilter>();
		// Mesh bounds are in mesh space. `localBounds` is used when there is no mesh.
		Bounds ic = mf && mf.sharedMesh ? mf.sharedMesh.bounds : r.localBounds;
		Transform t = r.transform;
		Matrix4x4 mx = kok.worldToLocalMatrix * t.localToWorldMatrix;
		Vector3 mer = ic.center, yar = ic.extents;
		Bounds y = new Bounds(mx.MultiplyPoint3x4(mer), Vector3.zero);
		// All eight corners are transformed, so a rotated part yields an axis-aligned box that may
		// be looser than the part itself.
		for (int k = 0; k < 8; k++)
			y.Encapsulate(mx.MultiplyPoint3x4(mer + new Vector3((k & 1) == 0 ? -yar.x : yar.x, (k & 2) == 0 ? -yar.y : yar.y, (k & 4) == 0 ? -yar.z : yar.z)));
		return y;
	}

	/// Far panelini ortanın iki yanına bölüp her yan için bir far noktası buluyor.
	static List<Vector3> FarNoktalari(List<Vector3> l, float cx)
	{
		List<Vector3> sonuc = new List<Vector3>();
		// Points are split at `cx` into two halves, and each half yields at most one point.
		foreach (List<Vector3> grup in new[] { l.FindAll(p => p.x < cx), l.FindAll(p => p.x >= cx) })
		{
			if (grup.Count == 0) continue;
			List<float> ys = grup.ConvertAll(p => p.y);
			ys.Sort();
			float esik = ys[0], bosluk = 0f;
			for (int i = 1; i < ys.Count; i++)
				if (ys[i] - ys[i - 1] > bosluk) { bosluk = ys[i] - ys[i - 1]; esik = (ys[i] + ys[i - 1]) / 2f; }
			// A gap over 0.04 means two stacked bands, so only the upper band is kept.
			List<Vector3> f = bosluk > 0.04f ? grup.FindAll(p => p.y > esik) : grup;
			float solX = float.MaxValue, sagX = float.MinValue, alt = float.MaxValue, ust = float.MinValue, onZ = float.MinValue;
			foreach (Vector3 p in f)
			{ solX = Mathf.Min(solX, p.x); sagX = Mathf.Max(sagX, p.x); alt = Mathf.Min(alt, p.y); ust = Mathf.Max(ust, p.y); onZ = Mathf.Max(onZ, p.z); }
			// The outer end is whichever x edge lies farther from `cx`.
			bool solda = Mathf.Abs(solX - cx) > Mathf.Abs(sagX - cx);
			float d0 = solda ? solX : sagX, d1 = solda ? sagX : solX;
			// Dış uçtan panel boyunun %33'ü içeride.
			float xs = d0 + (d1 - d0) * 0.33f;
			// A 0.06-wide slice at xs gives the lamp's height and frontmost z. The whole band is
			// the fallback.
			var hiza = f.FindAll(p => Mathf.Abs(p.x - xs) < 0.06f);
			if (hiza.Count > 0)
			{
				float hAlt = float.MaxValue, hUst = float.MinValue, hz = float.MinValue;
				foreach (Vector3 p in hiza) { hAlt = Mathf.Min(hAlt, p.y); hUst = Mathf.Max(hUst, p.y); hz = Mathf.Max(hz, p.z); }
				sonuc.Add(new Vector3(xs, (hAlt + hUst) / 2f, hz));
			}
			else sonuc.Add(new Vector3(xs, (alt + ust) / 2f, onZ));
		}
		return sonuc;
	}
}
}
