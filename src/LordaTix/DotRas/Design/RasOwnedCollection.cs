namespace DotRas.Design
{
    using DotRas.Internal;

    /// <summary>
    /// A collection of objects that are owned by an <see cref="RasOwnedCollection{TOwner, TObject}.Owner"/>.
    /// </summary>
    /// <typeparam name="TOwner">Specifies the type of <see cref="Owner"/>.</typeparam>
    /// <typeparam name="TObject">Specifies the type of collection.</typeparam>
    public abstract class RasOwnedCollection<TOwner, TObject> : RasCollection<TObject> where TOwner : class where TObject : class
    {
        #region Fields

        // The object that owns this collection.
        private TOwner _owner;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RasOwnedCollection{TOwner, TObject}"/> class.
        /// </summary>
        /// <param name="owner">The object that owns this collection.</param>
        protected RasOwnedCollection(TOwner owner)
        {
            if (owner == null)
            {
                ThrowHelper.ThrowArgumentNullException("owner");
            }

            _owner = owner;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the object that owns this collection.
        /// </summary>
        protected TOwner Owner
        {
            get { return _owner; }
        }

        #endregion
    }
}
