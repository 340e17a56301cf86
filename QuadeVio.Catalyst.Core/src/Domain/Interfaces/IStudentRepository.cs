/*
 * Declares reading one student by id, listing all students and saving a Realm student.
 */
using QuadeVio.Catalyst.RealmDomain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IStudentRepository
    {
        Student Get(Guid id);
        List<RealmDomain.Student> GetAll();
        void Save(RealmDomain.Student student);
    }
}
