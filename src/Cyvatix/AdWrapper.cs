namespace Cyvatix
{
    /// <summary>
    /// Общий класс для всех оболочек осблуживания одной рекламной платформы
    /// </summary>
    public abstract class AdWrapper
    {
        /// <summary>
        /// Common base type that initialisers return. It holds no state of its own.
        /// </summary>
        protected AdWrapper()
        {
        }
    }
}
