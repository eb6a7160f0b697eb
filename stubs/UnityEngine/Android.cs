// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn or heard):
// AndroidJavaObject. There is no Java runtime here: the object is made and its calls do nothing.
namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
    }
}
