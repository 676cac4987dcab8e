// Namespaces that files of this library only name in their using directives; they hold no type of their own.

namespace Melvitia.CommunicationLibraryCommon.Exceptions
{
}

namespace Melvitia.CommunicationLibraryCommon.PayloadEncoding
{
}
