namespace RemoteAppBridge.ServiceReference
{
}
