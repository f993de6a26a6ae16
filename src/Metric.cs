/// <summary>
/// Boards are sized in chunks: 16 x 16 cells a chunk, 32 x 32 with large boards.
/// </summary>
public static class Metric {

    public static int ChunkSizeW(bool largeBoard) {
        return largeBoard ? 32 : 16;
    }

    public static int ChunkSizeH(bool largeBoard) {
        return largeBoard ? 32 : 16;
    }
}
