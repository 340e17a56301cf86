using System;
using System.Linq;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    using QuadeVio.Catalyst.Domain.Interfaces;
    using QuadeVio.Catalyst.Infrastructure.V1.Commands;
    using QuadeVio.Catalyst.Infrastructure.V1.Network;

    public class RecordDeviceLoginHandler : BaseCommandHandler<RecordDeviceLogin>
    {
        public RecordDeviceLoginHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordDeviceLogin cmd)
        {
            try
            {
                var org = this.Session.GetAll<Organization>().FirstOrDefault();
                if (org != null)
                {
                    var reg = AppSingleton.Repository.GetRegistration();
                    var api = new RemoteAPI();
                    //SetCredentials in app manager seems to unset it again somewhere. setting them here each time to enforce a bit. heavy hammer approach rather than find where it is unset
                    api.SetCredentials(reg.OrgainizationId.ToString(), AppSingleton.Instance.DeviceInfo.UniqueIdentifier);
                    api.RegisterDeviceDetails(org.OrganizationId);
                }
            }

            catch (Exception)
            {
                // don't care too much
            }
        }
    }
}
