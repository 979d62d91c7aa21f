/// <summary>
/// Values are set explicitly, so reordering members keeps each number.
/// </summary>
public enum ReactionType { 
    Stub = 0, // 压瘾
    Left = 1, // 基础反应（即往左弹射）
    Right = 2,
    Heavy = 3
}
