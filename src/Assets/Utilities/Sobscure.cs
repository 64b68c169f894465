using System;
using System.Text;

// obscures the memory and save files: each byte is mixed with a rolling key, then written as base64 text
public static class Sobscure {
	const string KEY = "Sobscure";

	public static StringBuilder Encrypt(StringBuilder plain) {
		byte[] data = Mix(Encoding.UTF8.GetBytes(plain.ToString()));
		return new StringBuilder(Convert.ToBase64String(data));
	}

	public static StringBuilder Decrypt(StringBuilder obscured) {
		byte[] data = Mix(Convert.FromBase64String(obscured.ToString()));
		return new StringBuilder(Encoding.UTF8.GetString(data));
	}

	static byte[] Mix(byte[] data) {
		for (int i = 0; i < data.Length; i++) {
			data[i] ^= (byte)(KEY[i % KEY.Length] + i);
		}
		return data;
	}
}
