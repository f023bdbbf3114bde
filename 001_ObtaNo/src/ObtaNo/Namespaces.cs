// Namespaces the library's files name in using lines but that hold nothing any more.
namespace ObtaNo.Parser { } namespace ObtaNo.Eventing { } namespace ObtaNo.Scenegraph { } namespace ObtaNo.JRPC { } namespace ObtaNo.Pooling { } namespace ObtaNo.Exceptions { } namespace System.Runtime.Remoting.Messaging { }
