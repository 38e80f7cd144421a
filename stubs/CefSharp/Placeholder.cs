// Stand-in for CefSharp (a browser engine): keeps the address it is asked to load.
namespace CefSharp { }
