using UnityEngine;

/// <summary>
/// The world's heightmap. GetHeightMapTex draws the 256 by 256 world on the CPU from the map
/// material's _NoiseOffset: x and y shift the noise, z (from the world name) seeds it. Land is
/// green (g 0.6 to 1), water blue with b from 0.4 at the shore up to 1 in the open sea, g low.
/// The same offset always gives the same pixels.
/// </summary>
public class NoiseManager : MonoBehaviour {

	const int SIZE = 256;
	const float CELL = 28f;   // pixels per lattice cell of the first octave
	const int OCTAVES = 4;
	const float LAND = 0.64f; // heights from here up are land
	const float DEPTH = 10f;  // water blue per unit of height below LAND
	const float SPECKLE = 0.22f; // per-pixel roughness: ragged shores and one-pixel islets

	public Texture2D GetHeightMapTex(Material m) {
		Vector4 off = m.GetVector("_NoiseOffset");
		int seed = (int)off.z;
		Texture2D tex = new Texture2D(SIZE, SIZE);
		for (int x = 0; x < SIZE; x++) {
			for (int y = 0; y < SIZE; y++) {
				float h = Height(x + off.x, y + off.y, seed) + SPECKLE * (Hash(x + (int)off.x, y + (int)off.y, seed - 1) - 0.5f);
				if (h >= LAND)
					tex.SetPixel(x, y, new Color(0.35f, System.Math.Min(1f, 0.6f + (h - LAND) * 2f), 0.15f, 1f));
				else
					tex.SetPixel(x, y, new Color(0.05f, 0.3f, System.Math.Min(1f, 0.4f + (LAND - h) * DEPTH), 1f));
			}
		}
		tex.Apply();
		return tex;
	}

	// The world name's hash, the same in every run (string.GetHashCode changes from run to run on .NET).
	public static int NameHash(string name) {
		int h = 0;
		foreach (char c in name) h = unchecked(h * 31 + c);
		return h;
	}

	// Fractal value noise in 0..1: each octave has twice the frequency and half the weight.
	static float Height(float x, float y, int seed) {
		float sum = 0f, weight = 1f, total = 0f, f = 1f / CELL;
		for (int o = 0; o < OCTAVES; o++) {
			sum += weight * Value(x * f, y * f, seed * 31 + o);
			total += weight;
			weight *= 0.5f;
			f *= 2f;
		}
		return sum / total;
	}

	// Lattice values blended with a smoothstep.
	static float Value(float x, float y, int seed) {
		int ix = (int)System.Math.Floor(x), iy = (int)System.Math.Floor(y);
		float fx = x - ix, fy = y - iy;
		fx = fx * fx * (3f - 2f * fx);
		fy = fy * fy * (3f - 2f * fy);
		float a = Hash(ix, iy, seed) + (Hash(ix + 1, iy, seed) - Hash(ix, iy, seed)) * fx;
		float b = Hash(ix, iy + 1, seed) + (Hash(ix + 1, iy + 1, seed) - Hash(ix, iy + 1, seed)) * fx;
		return a + (b - a) * fy;
	}

	static float Hash(int x, int y, int seed) {
		unchecked {
			uint h = (uint)(x * 374761393 + y * 668265263 + seed * 1442695041);
			h = (h ^ (h >> 13)) * 1274126177u;
			h ^= h >> 16;
			return (h & 0xFFFFFF) / 16777215f;
		}
	}
}
