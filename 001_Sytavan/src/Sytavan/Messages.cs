namespace Sytavan.Messages
{
}
