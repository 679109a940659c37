using Microsoft.EntityFrameworkCore;

namespace IxvoLio.Abp.LowCode.EntityFrameworkCore;

public class LowCodeDbContext(DbContextOptions<LowCodeDbContext> options) : DbContext(options);
