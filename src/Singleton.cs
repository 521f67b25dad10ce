/// <summary>
/// Marks a class whose data is reached statically (AvatarInfo); the derived class calls no member
/// of it.
/// </summary>
public class Singleton<T> where T : class
{
}
