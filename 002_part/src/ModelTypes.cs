/// <summary>
/// Types that MeshJoin's model data names.
/// </summary>
public class Actions {}

public class mBone {}

public struct CP_VERTEX {}
