/*
 * Declares the data type that TObject.SetObjectData stores.
 */
using Lorneren;
using CytaVan;


namespace Lorneren {
    public class TObjectData {
    }
}
