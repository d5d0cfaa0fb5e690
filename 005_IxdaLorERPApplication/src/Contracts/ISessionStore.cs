/*
 * Contract for storing a logged-in UserLogin with Save and removing it with Clear.
 */
using IxdaLor.ERP.Core.Application;

namespace IxdaLor.ERP.Application.Contracts {
    public interface ISessionStore {
        void Save(UserLogin user);
        void Clear();
    }
}
