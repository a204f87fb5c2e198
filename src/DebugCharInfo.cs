/// <summary>
/// Lists every character id the debug picker shows; DebugCharSelector groups them by range and
/// DebugCharButton tints them by id / 100.
/// </summary>
public class DebugCharInfo {
	// 全キャラのID
	public static readonly int[] ID = new int[] {
		0, 1, 2, 3, 4, 5, 6, 104, 105, 111, 112, 113, 120, 121, 122,
		//En;ID of all characters
		130, 131, 132, 201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213, 214, 215,
		216, 217, 218, 219, 220, 221, 222, 223, 224, 225, 226, 227, 228, 229, 230, 231, 232, 233,
		234, 235, 236, 237, 238, 288, 301, 302, 401, 402, 403, 404, 501, 502, 503, 504, 505, 506,
		507, 508, 509, 510, 511, 601, 602
	};
}
