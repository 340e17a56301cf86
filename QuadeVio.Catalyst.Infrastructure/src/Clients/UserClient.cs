/*
 * Downloads one site user from the selective-sync endpoint and writes it to two local stores.
 * GetUserAsync fetches the UserModel, then SaveSQL writes it into the Domain.User store and
 * SaveRealm into the realm User store, in that order. A deleted user is removed from both stores
 * rather than written. Security groups arrive as one comma-separated string and are split before
 * they are attached to the realm user.
 */
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System.Collections.Generic;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{

	public class UserClient : BaseClient, IUserClient
	{
		private IRequestProvider requestProvider;
		private IUnitOfWork unitOfWork;
		private IAuthTokenService authTokenService;

		private const string baseUrl = "/v1/selectivesyncv2/organization";

		public UserClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
		{
			this.requestProvider = requestProvider;
			this.unitOfWork = unitOfWork;
			this.authTokenService = authTokenService;
		}

		/// <summary>
		/// Despite its name, this method blocks: GetAwaiter().GetResult() waits for the request and
		/// rethrows its exception unwrapped, and the catch logs it before false is returned. The
		/// ticks value goes into the updated query parameter, so ticks 0 gives
		/// …/siteuser?updated=0.
		/// </summary>
		public bool GetUserAsync(Guid organizationId, Guid userId, string token, long ticks)
		{
			bool success = false;

			try
			{
				var uri = GlobalSetting.Instance.ApiEndPointUrl + baseUrl + "/" + organizationId + "/user/" + userId + "/siteuser?updated=" + ticks;
				UserModel userModel = requestProvider.GetAsync<UserModel>(uri, token).GetAwaiter().GetResult();
				// The SQL store is written first; if that throws, SaveRealm never runs and the
				// call returns false.
				SaveSQL(userModel);
				SaveRealm(userModel);
				success = true;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Error syncing users");
			}



			return success;
		}


		private void SaveSQL(Models.Read.UserModel userModel)
		{
			if (userModel == null)
			{
				return;
			}

			var id = userModel.PortalUserId;

			// Deletion goes by id alone, without checking whether the user exists locally.
			if (userModel.IsDeleted)
			{
				this.unitOfWork.UserRepository.Delete(id);
				return;
			}

			// The lookup goes through AppSingleton.Repository's session, while the writes go
			// through the unit of work.
			var user = AppSingleton.Repository.Session.Get<Domain.User>(id);

			if (user == null)
			{
				// IsDeleted is always false here, because deleted users returned above.
				var newUser = new Domain.User
				{
					PortalUserId = userModel.PortalUserId,
					OrganizationId = userModel.OrganizationId,
					FirstName = userModel.FirstName,
					LastName = userModel.LastName,
					IsDeleted = userModel.IsDeleted,
					IsCompassAdmin = userModel.IsCompassAdmin,
					FavoritesAsString = userModel.FavoritesAsString,
					CanViewAllStudents = userModel.CanViewAllStudents,
					CanEditSoapNotes = userModel.CanEditSoapNotes,
					CanViewAllForms = userModel.CanViewAllForms,
					AssignedSecurityGroups = userModel.AssignedSecurityGroups,
					Active = userModel.Active,
					IPadPin = userModel.IPadPin,
					LoginId = userModel.LoginId,
					NotebookFilter = userModel.NotebookFilter,
					NotebookView = userModel.NotebookView,
					OrgName = userModel.OrgName
				};

				unitOfWork.UserRepository.Create(newUser);
				return;
			}

			// PortalUserId and OrganizationId keep their stored values. Unlike SaveRealm, this
			// store takes FavoritesAsString from the server.
			user.FirstName = userModel.FirstName;
			user.LastName = userModel.LastName;
			user.IsDeleted = userModel.IsDeleted;
			user.IsCompassAdmin = userModel.IsCompassAdmin;
			user.FavoritesAsString = userModel.FavoritesAsString;
			user.CanViewAllStudents = userModel.CanViewAllStudents;
			user.CanEditSoapNotes = userModel.CanEditSoapNotes;
			user.CanViewAllForms = userModel.CanViewAllForms;
			user.AssignedSecurityGroups = userModel.AssignedSecurityGroups;
			user.Active = userModel.Active;
			user.IPadPin = userModel.IPadPin;
			user.LoginId = userModel.LoginId;
			user.NotebookFilter = userModel.NotebookFilter;
			user.NotebookView = userModel.NotebookView;
			user.OrgName = userModel.OrgName;

			unitOfWork.UserRepository.Update(user);
		}

		private void SaveRealm(Models.Read.UserModel user)
		{
			if (user == null)
			{
				return;
			}

			if (user.IsDeleted)
			{
				// The realm store keys users by the string form of the id.
				var realmUser = unitOfWork.UserRepository.GetById(user.PortalUserId.ToString());
				if (realmUser != null)
				{
					unitOfWork.UserRepository.Delete(realmUser);
				}
				return;
			}

			// A fresh object is built and saved on each sync rather than editing the stored one.
			var newUser = new User(user.PortalUserId, user.OrganizationId, user.Active, user.FirstName, user.IsCompassAdmin, user.LastName, user.IPadPin, user.CanViewAllStudents, user.CanViewAllForms, user.IsDeleted, user.CanEditSoapNotes, user.LoginId, user.NotebookView, user.NotebookFilter, user.OrgName);
			// The favourites are marked on this device and kept only here: a refresh of the user keeps them.
			newUser.FavoritesAsString = unitOfWork.UserRepository.GetById(user.PortalUserId.ToString())?.FavoritesAsString ?? user.FavoritesAsString;
			unitOfWork.UserRepository.Save(newUser);

			// Groups are attached after the user has been saved.
			var securityGroups = GetSecurityGroups(user.AssignedSecurityGroups);
			unitOfWork.UserRepository.AddSecurityGroups(securityGroups, user.PortalUserId);
		}

		/// <summary>
		/// Splits on commas and trims each entry; null or empty input gives an empty list. Empty
		/// entries are kept, so " a, b ," yields "a", "b" and "".
		/// </summary>
		private List<string> GetSecurityGroups(string userGroups)
		{
			List<string> securityGroups = new List<string>();
			if (!String.IsNullOrEmpty(userGroups))
			{
				string[] arrSecurityGroups = userGroups.Split(',').Select(userGroupValue => userGroupValue.Trim()).ToArray();
				foreach (string group in arrSecurityGroups)
				{
					securityGroups.Add(group);
				}
			}
			return securityGroups;
		}
	}
}
