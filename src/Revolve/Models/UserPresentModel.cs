/*
 * Wraps one gift box entry. Receiving it grants the item through ReceiveManager and marks it
 * received. It also exposes the lock flag, and converts the limit and creation strings to
 * DateTime.
 */
using Revolve.Models.Abstract;
using System;
using Revolve.ModelData;
using Revolve.Utility;

namespace Revolve.Models
{
    public class UserPresentModel : ModelAbstract<UserPresentModelData>
    {
        public UserPresentModel()
        {
            
        }

        //受け取り
        public void ReceivePresent()
        {
            // The item is granted first and State is set to 1 afterwards. Nothing here stops a
            // second call from granting it again.
            ReceiveManager.RecieveItem(modelData.ItemId, modelData.Num);
            modelData.State = 1;
        }

        //未受け取りか？
        public bool IsNotYetReceived()
        {
            // Only State 0 counts as not received, so State 1 or any other value counts as
            // received.
            return modelData.State == 0;
        }

        public bool IsLock()
        {
            // Any positive LockFlag counts as locked. Zero or negative counts as unlocked.
            return 0 < modelData.LockFlag;
        }

        public DateTime ReceiptLimitAtDateTime
        {
            get
            {
                return StringToDateTime(this.modelData.ReceiptLimitAt, false);
            }
        }

        public DateTime CreatedAtDateTime
        {
            get
            {
                return StringToDateTime(this.modelData.CreatedAt, true);
            }
        }
    }//class 
}//namespace
